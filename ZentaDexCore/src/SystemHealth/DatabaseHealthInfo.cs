/*
 * Tracks whether one database is reachable and which tables its health-check procedure flags, and
 * keeps both under a per-database registry key. The constructor loads the last saved state from
 * the registry. Update then replaces that state with a live query, and Save writes it back. Name
 * is derived from Location on every access, so the registry key always follows the current
 * location.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.SystemHealth
{
    internal class DatabaseHealthInfo
    {
        public Vigil.Dvr.Server.Database.DatabaseLocationType Location { get; private set; }
        public string Name { get => DatabaseUtil.GetDatabaseName(Location); }
        public bool IsOnline { get; private set; }
        public List<string> SuspectTables { get; private set; } = new List<string>();

        /// <summary>
        /// Loads state at once, so a new instance reports the registry values until Update is
        /// called.
        /// </summary>
        public DatabaseHealthInfo(Vigil.Dvr.Server.Database.DatabaseLocationType location)
        {
            Location = location;
            Load();
        }

        public void Update()
        {
            // Clearing first means a failed connection leaves an empty list with IsOnline false.
            // Rows read before an exception stay in the list.
            SuspectTables.Clear();

            try
            {
                using (SqlConnection cn = DatabaseUtil.GetSqlConnection(Location))
                {
                    // IsOnline becomes true as soon as a connection object is obtained. Any
                    // exception after this, including one from either query, sets it back to false
                    // in the catch.
                    IsOnline = true;
                    bool gotStoredProceduresGood = false;
                    // Checks that sp_check_tables exists before calling it. If it is absent, the
                    // database counts as online with no suspect tables.
                    using (SqlCommand command = new SqlCommand("SELECT 1 FROM sys.procedures WHERE name = 'sp_check_tables'", cn))
                    using (SqlDataReader dataReader = command.ExecuteReader())
                    {
                        gotStoredProceduresGood = dataReader.Read();
                    }
                    if (gotStoredProceduresGood)
                    {
                        using (SqlCommand command = new SqlCommand("EXEC sp_check_tables", cn))
                        using (SqlDataReader dataReader = command.ExecuteReader())
                        {
                            while (dataReader.Read())
                            {
                                // Each result row adds one table name, read from its suspect_table
                                // column.
                                SuspectTables.Add(DatabaseUtil.GetString(dataReader, "suspect_table"));
                            }
                        }
                    }
                }
            }
            catch
            {
                // Every exception is swallowed here and reported only as the database being
                // offline.
                IsOnline = false;
            }
        }

        public void Load()
        {
            // Reads the Online and SuspectTables values from the per-database key that Save
            // writes.
            IsOnline = Utils.RegistryUtil.ReadBoolValue(Vigil.PInvoke.RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\DatabaseMonitor\\" + Name, "Online");
            string tablesString = Utils.RegistryUtil.ReadStringValue(Vigil.PInvoke.RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\DatabaseMonitor\\" + Name, "SuspectTables");
            // Splits the comma-joined string that Save produces back into a list, replacing the
            // list object built at construction.
            SuspectTables = StringUtil.Explode(tablesString, ",", false);
        }

        public void Save()
        {
            RegistryUtil.WriteBoolValue(Vigil.PInvoke.RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\DatabaseMonitor\\" + Name, "Online", IsOnline);
            // Table names are joined with commas so that Load can split them again.
            RegistryUtil.WriteStringValue(Vigil.PInvoke.RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\DatabaseMonitor\\" + Name, "SuspectTables", string.Join(",", SuspectTables));
        }
    }
}
