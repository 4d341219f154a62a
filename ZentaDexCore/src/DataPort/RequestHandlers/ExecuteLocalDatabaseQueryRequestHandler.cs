using System;
using System.Data;
using System.Net.Sockets;
using ATLPARSERLib;
using ZentaDex.Core.Utils;
using static Vigil.Dvr.Server.Database;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    /// <summary>
    /// Runs the SQL text of the request on one of the server's own databases (DVR unless Database
    /// names another) and sends the result table back, one row per record.
    /// </summary>
    class ExecuteLocalDatabaseQueryRequestHandler : RequestHandler
    {
        public ExecuteLocalDatabaseQueryRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            string sql = Request.Field("SQL", "");
            if (string.IsNullOrEmpty(sql))
            {
                Response.AddParam("Result", "FAIL");
                return;
            }

            if (!Enum.TryParse(Request.Field("Database", ""), true, out DatabaseLocationType database))
                database = DatabaseLocationType.VigilDVR;

            using (DataTable table = DatabaseUtil.GetDataTable(database, sql))
            {
                RequestHelper.AddDataTable(table, Response);
            }
            Response.AddParam("Result", "OK");
        }
    }
}
