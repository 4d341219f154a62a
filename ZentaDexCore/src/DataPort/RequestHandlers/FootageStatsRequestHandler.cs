/*
 * Returns per-channel footage date ranges from the DVR database by running a stored procedure.
 * Only the "GetDetailedFootageRange" operation, matched case-insensitively, is handled. The reply
 * holds one Channel/StartTime/EndTime triple per row returned by the procedure.
 */
using System;
using System.Data.SqlClient;
using System.Net.Sockets;
using ATLPARSERLib;
using Newtonsoft.Json;
using Vigil.Utils;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class FootageStatsRequestHandler : RequestHandler
    {
        public FootageStatsRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }
        public override void BuildResponse()
        {
            // When the operation is recognised, the flag stays false and Result is "OK". Any other
            // operation sets it to true, and Result becomes "FAILED".
            var isValidCall = false;
            var operation = Request.Field("Operation", "");
            switch (operation.ToLower())
            {
                case "getdetailedfootagerange": GetDetailedFootageRange();; break;
                default: isValidCall = true; break;
            }
            Response.AddParam("Result", isValidCall ? "FAILED" : "OK");
        }
        private void GetDetailedFootageRange()
        {
            var partitionType = NoneExceptionConvert.ToInt32WithDefault(Request.Field("PartitionType", ""), 0);
            // The flag is passed to the procedure as 1 or 0, so the query text holds only two
            // integers, for example "exec sp_get_detailed_footage_date_range 0, 1".
            var includeLocked = NoneExceptionConvert.ToBooleanVerboseWithDefault<string>(Request.Field("IncludeLocked", ""), false) ? 1:0;
            var sqlQuery = $"exec sp_get_detailed_footage_date_range {partitionType}, {includeLocked}";

            using (var DvrDBConn = DatabaseUtil.GetVigilDvrDB())
            using (var sqlCmd = new SqlCommand(sqlQuery, DvrDBConn))
            using (SqlDataReader sqlReader = sqlCmd.ExecuteReader())
            {
                while (sqlReader.Read())
                {
                    // The casts require the channel column to be int and the time columns to be
                    // datetime; any other column type throws.
                    Response.AddParam("Channel", ((int)sqlReader["channel"]).ToString());
                    Response.AddParam("StartTime", ((DateTime)sqlReader["start_time"]).ToString("yyyy-MM-dd HH:mm:ss"));
                    Response.AddParam("EndTime", ((DateTime)sqlReader["end_time"]).ToString("yyyy-MM-dd HH:mm:ss"));
                }
            }
        }
    }
}
