/*
 * Sends recent point-of-sale rows to the client by running a stored procedure on the POS database
 * and adding one group of parameters per returned row, in reader order. The idx request field is
 * passed as the procedure's argument when it parses as a 64-bit integer. The request is logged
 * before the initialization check.
 */
using System.Net.Sockets;
using ATLPARSERLib;
using ATLREQUESTLib;
using System.Data.SqlClient;
using ZentaDex.Core.Utils;
using System;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class LivePOSRequestHandler : RequestHandler
    {
        public LivePOSRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            ServerContext.LogServerItem(Global.GetServerLogItem(GetRemoteHostIP(), Response.CommandString(eCommand.CMD_REQ_GET_LIVE_POS), Request.Data.Length, ""), GetRemoteHostIP());

            if (!ServerContext.Initialized)
                return;

            long idx;
            // Only a parsed number reaches the SQL text. For example, idx "1234" gives EXEC
            // sp_get_latest_posdata 1234, while "abc" or a missing field gives the bare EXEC with
            // no argument.
            String strSQL = "EXEC sp_get_latest_posdata " + (Int64.TryParse(Request.Field("idx", ""), out idx) ? idx.ToString() : "");
            using (SqlConnection cn = DatabaseUtil.GetVigilPosDB())
            {
                using (SqlCommand cmd = new SqlCommand(strSQL, cn))
                {
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // The idx column must be a bigint and the two time columns non-null
                            // datetimes, because they are cast directly rather than read through
                            // the DatabaseUtil getters.
                            Response.AddParam("idx", ((Int64)reader["idx"]).ToString()); //this is the POS record ID
                            Response.AddParam("receipt_no", DatabaseUtil.GetString(reader, "receipt_no", false));
                            Response.AddParam("register_time", ((DateTime)reader["register_time"]).ToString("yyyy-MM-dd HH:mm:ss"));
                            Response.AddParam("server_time", ((DateTime)reader["server_time"]).ToString("yyyy-MM-dd HH:mm:ss"));
                            Response.AddParam("item", DatabaseUtil.GetString(reader, "item", false));
                            Response.AddParam("value_char", DatabaseUtil.GetString(reader, "value_char", false));
                            Response.AddParam("value_num", DatabaseUtil.GetDecimal(reader, "value_num")?.ToString("F2") ?? "");
                            // receipt_num carries the receipt_no column again under a second key.
                            Response.AddParam("receipt_num", DatabaseUtil.GetString(reader, "receipt_no", false));
                            Response.AddParam("register_num", DatabaseUtil.GetInt(reader, "register_num")?.ToString() ?? "");
                            Response.AddParam("quantity", DatabaseUtil.GetDecimal(reader, "quantity")?.ToString("F2") ?? "");
                            Response.AddParam("cashier", DatabaseUtil.GetString(reader, "cashier", false));
                            // Missing numeric values become an empty string, except terminal_num,
                            // which defaults to "0". Decimals keep two places, so 3.5 is sent as
                            // 3.50.
                            Response.AddParam("terminal_num", DatabaseUtil.GetInt(reader, "terminal_num")?.ToString() ?? "0");
                        }
                    }
                }
            }
        }
    }
}
