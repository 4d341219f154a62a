/*
 * Opens SQL Server connections to the VIGIL databases chosen by DatabaseLocationType, loads query
 * results into DataTables and reads typed column values from a SqlDataReader without throwing.
 * Every connection comes from GetSqlConnection, which builds the connection string through
 * Database.GetVigilDBConnectionString and opens it before returning, and the caller must dispose
 * it. The field readers turn DBNull, missing columns and mismatched types into null or an empty
 * string.
 */
using System;
using System.Data.SqlClient;
using Serilog;
using Vigil.Dvr.Server;
using static Vigil.Dvr.Server.Database;
using ZentaDex.Core.Logging;

namespace ZentaDex.Core.Utils
{
    internal static class DatabaseUtil
    {
        /// <summary>
        /// Each of these four getters returns an already-opened connection to one fixed database.
        /// </summary>
        public static SqlConnection GetVigilDvrDB()
        {
            return GetSqlConnection(DatabaseLocationType.VigilDVR);
        }

        public static SqlConnection GetVigilAuditDB()
        {
            return GetSqlConnection(DatabaseLocationType.VigilAudit);
        }

        public static SqlConnection GetVigilPosDB()
        {
            return GetSqlConnection(DatabaseLocationType.VigilPOS);
        }

        public static SqlConnection GetVigilVaDB()
        {
            return GetSqlConnection(DatabaseLocationType.VigilVA);
        }

        /// <summary>
        /// Doubles every single quote so the text can sit inside a quoted SQL literal, e.g. it's
        /// becomes it''s; a null argument throws.
        /// </summary>
        public static string PrepSQL(string s)
        {
            return s.Replace("'", "''");
        }

        public static System.Data.DataTable GetDataTable(DatabaseLocationType dbLocation, string sql)
        {
            // The usings dispose reader, command and connection once the table is returned, while
            // the DataTable keeps its own copy of the rows.
            using (SqlConnection conn = GetSqlConnection(dbLocation)) {
                using (SqlCommand command = new SqlCommand(sql, conn)) {
                    using (SqlDataReader reader = command.ExecuteReader()) {
                        System.Data.DataTable dt = new System.Data.DataTable();
                        dt.Load(reader);
                        return dt;
                    }
                }
            }
        }

        public static string GetString(this SqlDataReader reader, string field, bool allowNull = false)
        {
            // DBNull, a missing column or a non-string value all land in the catch, and allowNull
            // picks null over the empty string.
            try {
                return (string)reader[field];
            }
            catch {}
            return allowNull ? null : "";
        }

        public static decimal? GetDecimal(this SqlDataReader reader, string field)
        {
            try {
                if (!(reader[field] is DBNull)) {
                    // Unboxing needs the column's exact CLR type, so an int column read here
                    // throws, falls to the catch and yields null.
                    return (decimal)reader[field];
                }
            }
            catch {}
            return null;
        }

        public static int? GetInt(this SqlDataReader reader, string field)
        {
            try {
                if (!(reader[field] is DBNull)) {
                    return (int)reader[field];
                }
            }
            catch {}
            return null;
        }

        /// <summary>
        /// This reader and the next two are plain static methods, not extensions, so they are
        /// called as DatabaseUtil.GetLong(reader, field).
        /// </summary>
        public static long? GetLong(SqlDataReader reader, string field)
        {
            try {
                if (!(reader[field] is DBNull)) {
                    return (long)reader[field];
                }
            }
            catch {}
            return null;
        }

        public static DateTime? GetDateTime(SqlDataReader reader, string field)
        {
            try {
                if (!(reader[field] is DBNull)) {
                    return (DateTime)reader[field];
                }
            }
            catch {}
            return null;
        }

        public static double? GetDouble(SqlDataReader reader, string field)
        {
            try {
                if (!(reader[field] is DBNull)) {
                    return (double)reader[field];
                }
            }
            catch {}
            return null;
        }

        public static SqlConnection GetSqlConnection(DatabaseLocationType databaseType)
        {
            SqlConnection conn = new(Database.GetVigilDBConnectionString(databaseType));
            try {
                // A SqlException is logged to Serilog and the application event log, and the
                // connection is returned unopened rather than rethrowing.
                conn.Open();
            }
            catch (SqlException ex) {
                var message = $"Failed to connect to database {GetDatabaseName(databaseType)}. {ex}";
                Log.Error(message);
                AppEventLog.LogError(message);
            }
            return conn;
        }

        /// <summary>
        /// Supplies the name used in the connection error message; a value without a case gives an
        /// empty string.
        /// </summary>
        public static string GetDatabaseName(DatabaseLocationType databaseType)
        {
            switch (databaseType) {
                case DatabaseLocationType.VigilDVR:
                    return "VIGIL-DVR";
                case DatabaseLocationType.VigilPOS:
                    return "VIGIL-POS";
                case DatabaseLocationType.VigilAudit:
                    return "VIGIL-Audit";
                case DatabaseLocationType.VigilVA:
                    return "VIGIL-VA";
                case DatabaseLocationType.VigilVrm:
                    return "VIGIL-VRM";
                default:
                    return "";
            }
        }
    }
}
