using System.Data.SqlClient;
using Vigil.PInvoke;
using ZentaDex.Core.Utils;

namespace Vigil.Dvr.Server
{
    /// <summary>
    /// Connection strings of the server's SQL catalogs. Server, port, login and password are read
    /// from HKLM "Software\ZENLELIX Tech\Vigil DVR\Database" (values Server, Port, User, Password);
    /// the defaults point at the SQL Server stand-in on this machine (stubs/sqlserver).
    /// </summary>
    public static class Database
    {
        private const string DatabaseKey = "Software\\ZENLELIX Tech\\Vigil DVR\\Database";

        /// <summary>
        /// The spellings callers use; names of one catalog share its value.
        /// </summary>
        public enum DatabaseLocationType
        {
            VigilDVR = 0,
            VigilPOS = 1,
            VigilAudit = 2,
            VigilVA = 3,
            VigilVrm = 4,
            VIGIL_DVR = VigilDVR,
            VigilDvrCurrent = VigilDVR,
            VigilDvrPrevious = VigilDVR,
            LocationMainServer = VigilDVR,
            VIGILPOS = VigilPOS,
            AuditDb = VigilAudit,
            AuditCurrent = VigilAudit,
            AuditPrevious = VigilAudit,
        }

        public static string GetVigilDBConnectionString(DatabaseLocationType location)
        {
            string catalog = location switch
            {
                DatabaseLocationType.VigilPOS => "Vigil-POS",
                DatabaseLocationType.VigilAudit => "Vigil-Audit",
                DatabaseLocationType.VigilVA => "Vigil-VA",
                DatabaseLocationType.VigilVrm => "Vigil-VRM",
                _ => "Vigil-DVR",
            };
            string server = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, DatabaseKey, "Server", "127.0.0.1");
            int port = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, DatabaseKey, "Port", 14330);
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = port > 0 ? $"{server},{port}" : server,
                InitialCatalog = catalog,
                UserID = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, DatabaseKey, "User", "vigil"),
                Password = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, DatabaseKey, "Password", "vigil"),
                Encrypt = false,
                ConnectTimeout = 5,
            };
            return builder.ConnectionString;
        }
    }
}
