/*
 * Runs a point-of-sale search. The request is logged, request fields are turned into a TOP-limited
 * query on vw_posdata, and each returned row is written as a group of response parameters. When
 * idx is an integer, the referenced record supplies the receipt, register and a time window around
 * it. Otherwise the main method combines receipt number, time range, the camera-to-register
 * mapping and value, item, action, register, quantity, cashier and terminal filters with AND or
 * OR, splicing in fragments built by the helper methods. Rows beyond the requested count stop the
 * output and add truncation markers.
 */
using System;
using System.Data.SqlClient;
using System.Net.Sockets;
using ATLREQUESTLib;
using System.Collections.Generic;
using Vigil.Utils;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class SearchPOSRequestHandler : RequestHandler
    {
        
        #region constructor

        public SearchPOSRequestHandler(ATLPARSERLib.Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext)
        {
        }

        #endregion

        /// <summary>
        /// Default NumRecords when the field is missing or not a number.
        /// </summary>
        private const int MAX_POS_RECORDS_FOR_CLIENT = 1000;

        public override void BuildResponse()
        {
            // Logging happens before the Initialized check, so the request is logged even when the
            // server is not ready.
            ServerContext.LogServerItem(Global.GetServerLogItem(GetRemoteHostIP(), Response.CommandString(ATLREQUESTLib.eCommand.SearchPointOfSale), Request.Data.Length, ""), GetRemoteHostIP());

            if (!ServerContext.Initialized)
                return;


            string startTime = Request.Field("StartTime");
            string endTime = Request.Field("EndTime");
            string registerNo = Request.Field("RegisterNo");
            string miValue = Request.Field("MinValue");
            string maValue = Request.Field("MaxValue");
            string item = Request.Field("Item");
            string action = Request.Field("Action");
            string receiptNo = Request.Field("ReceiptNo");
            string cashier = Request.Field("Cashier");            
            string quantity = Request.Field("Quantity");
            string idx = Request.Field("idx");
            string camSearched = Request.Field("Camera");
            string strNumRecords = Request.Field("NumRecords");
            string terminalNo = Request.Field("TerminalNo");
            bool useRegisterTime = NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("UseRegisterTime"), false);
            // Any andor value other than AND, in any letter case, is treated as OR.
            string andor = string.Equals(Request.Field("andor"), "AND", StringComparison.OrdinalIgnoreCase) ? "AND" : "OR";
            bool createTimeRange;
            bool buildStatement;
            int intNumRecords;
            string recordLimitCtrl;
            string sql;
            string serverTime;
            int truncatedRecords;
            

            // The time filter is used only when both StartTime and EndTime parse as dates.
            createTimeRange = (DateTime.TryParse(startTime, out _) && DateTime.TryParse(endTime, out _));

            buildStatement = true;
            // NumRecords 50 gives 51, so 50 rows are sent and a 51st row triggers truncation; a
            // missing value gives 1001.
            intNumRecords = NoneExceptionConvert.ToInt32WithDefault(strNumRecords, MAX_POS_RECORDS_FOR_CLIENT) + 1;  //add 1 - client counts, but request NumRecords + 1
            truncatedRecords = 0;

          
            // An integer idx switches to a search around one stored record, and the request's own
            // time range is replaced by a window around that record's server_time.
            if (int.TryParse(idx, out _))
            {
                createTimeRange = false;                

                sql = "SELECT server_time, receipt_no, register_num From vw_posdata WHERE idx = " + idx;
                using (SqlConnection conPOS = DatabaseUtil.GetVigilPosDB())
                {
                    using (SqlCommand cmdPOS = new SqlCommand(sql, conPOS))
                    {
                        using (SqlDataReader readerPOS = cmdPOS.ExecuteReader())
                        {
                            // When no row has this idx, buildStatement becomes false. The search
                            // query below is then built but never run, so the response gets no
                            // rows.
                            if (readerPOS.Read())
                            {
                                serverTime = ((DateTime)readerPOS["server_time"]).ToString("yyyy-MM-dd HH:mm:ss");
                                receiptNo = DatabaseUtil.GetString(readerPOS, "receipt_no");
                                int? reqRegister = DatabaseUtil.GetInt(readerPOS, "register_num");
                                // A null register becomes an empty string, which later leaves the
                                // register filter out.
                                registerNo = (reqRegister.HasValue ? reqRegister.ToString() : "") ?? "";
                                if (string.IsNullOrEmpty(receiptNo)) //transaction not complete - search +- 10 seconds
                                {
                                    // For example, a server_time of 12:00:00 gives 11:59:50 to
                                    // 12:00:10 here, or 11:00:00 to 13:00:00 for a closed receipt.
                                    startTime = DateTime.ParseExact(serverTime, "yyyy-MM-dd HH:mm:ss", null).AddSeconds(-10).ToString("yyyy-MM-dd HH:mm:ss");
                                    endTime = DateTime.ParseExact(serverTime, "yyyy-MM-dd HH:mm:ss", null).AddSeconds(10).ToString("yyyy-MM-dd HH:mm:ss");
                                }
                                else //transaction closed - search +- 1 hour
                                {
                                    startTime = DateTime.ParseExact(serverTime, "yyyy-MM-dd HH:mm:ss", null).AddHours(-1).ToString("yyyy-MM-dd HH:mm:ss");
                                    endTime = DateTime.ParseExact(serverTime, "yyyy-MM-dd HH:mm:ss", null).AddHours(1).ToString("yyyy-MM-dd HH:mm:ss");                                    
                                }
                                createTimeRange = true;
                            }
                            else //if orginal POS call is not found, refuse request
                                buildStatement = false;
                        }
                    }
                }

                
                // This branch asks for intNumRecords + 1 rows, one more than the other branch,
                // while the read loop stops at the same count. Receipt, register and terminal
                // filters all apply together with the time window.
                sql = "SELECT TOP " + (intNumRecords + 1).ToString() + " * FROM vw_posdata WHERE (1 = 1)";
                if (!string.IsNullOrEmpty(receiptNo))
                    sql += " AND receipt_no = N'" + DatabaseUtil.PrepSQL(receiptNo) + "'";
                if (!string.IsNullOrEmpty(registerNo))
                    sql += " AND register_num = N'" + DatabaseUtil.PrepSQL(registerNo) + "'";
                if (!string.IsNullOrEmpty(terminalNo))
                    sql += " AND terminal_num = N'" + DatabaseUtil.PrepSQL(terminalNo) + "'";
                // The window uses register_time when UseRegisterTime is set and server_time
                // otherwise, with both ends inclusive.
                if (createTimeRange)
                    sql += (useRegisterTime ? " AND register_time >= '" + startTime + "' AND register_time <= '" + endTime + "'" : " AND server_time >= '" + startTime + "' AND server_time <= '" + endTime + "'");
            }
            else
            {
                sql = "SELECT TOP " + intNumRecords.ToString() + " * FROM vw_posdata WHERE (1 = 1)";
                if (!string.IsNullOrEmpty(receiptNo)) //don't use time range if we search for a receipt number
                    sql += " AND receipt_no = '" + DatabaseUtil.PrepSQL(receiptNo) + "'";
                else
                {
                    if (createTimeRange)
                        sql += (useRegisterTime ? " AND register_time >= '" + startTime + "' AND register_time <= '" + endTime + "'" : " AND server_time >= '" + startTime + "' AND server_time <= '" + endTime + "'");

                    // A numeric Camera adds the register mapping from GetCameraPOSRelationSQL; a
                    // non-numeric value adds nothing.
                    if (int.TryParse(camSearched, out int camNumber))
                        sql += " AND " + GetCameraPOSRelationSQL(camNumber);
                    string whereclause = "";

                    // The value range applies when either bound is numeric. Bounds given the wrong
                    // way round are swapped, so MinValue 50 and MaxValue 10 become value_num >= 10
                    // AND value_num <= 50. A single numeric bound gives a one-sided test.
                    if (double.TryParse(miValue, out _) || double.TryParse(maValue, out _))
                    {
                        if (double.TryParse(miValue, out double min) && double.TryParse(maValue, out double max) && min > max)
                        {
                            string temp = miValue;
                            miValue = maValue;
                            maValue = temp;
                        }
                        // Every fragment in whereclause starts with the chosen conjunction, so
                        // fragments can simply be appended one after another.
                        whereclause += andor + " (";
                        if (double.TryParse(miValue, out _))
                        {
                            whereclause += " value_num >= " + miValue;
                            if (double.TryParse(maValue, out _))
                                whereclause += " AND ";
                        }
                        if (double.TryParse(maValue, out _))
                            whereclause += " value_num <= " + maValue;
                        whereclause += ") ";
                    }
                    whereclause += ParseMultipleWhereClauseItems(item, "item", false, andor);
                    whereclause += ParseMultipleWhereClauseItems(action, "value_char", false, andor);
                    if (!int.TryParse(camSearched, out _)) //only apply the register no. filter when no camera is specified, else it may exclude the matching camera
                        whereclause += ParseMultipleWhereClauseItems(registerNo, "register_num", true, andor);
                    whereclause += ParseMultipleWhereClauseItems(quantity, "quantity", true, andor);
                    whereclause += ParseMultipleWhereClauseItems(cashier, "cashier", false, andor);
                    whereclause += ParseMultipleWhereClauseItems(terminalNo, "terminal_num", true, andor);

                    if (!string.IsNullOrEmpty(whereclause))
                    {
                        // The leading 1 = 1 or 1 = 0 is the neutral term for the conjunction: with
                        // AND every fragment must hold, and with OR at least one must. Example
                        // with OR and Item a: AND (1 = 0  OR (item LIKE '%a%') ).
                        recordLimitCtrl = andor.ToUpper() == "AND" ? "1" : "0";
                        sql += " AND (1 = " + recordLimitCtrl + " ";
                        sql += whereclause + ") ";
                    }
                }        
            }
            // Sorting is ascending when Order is ASC in any case; any other value, including none,
            // puts the newest idx first.
            if (Request.Field("Order").ToUpper() == "ASC")
                sql += " ORDER BY idx, server_time";
            else sql += " ORDER BY idx DESC, server_time ASC";

            if (buildStatement)
            {

                using (SqlConnection conPOS = DatabaseUtil.GetVigilPosDB())
                {
                    using (SqlCommand cmdPOS = new SqlCommand(sql, conPOS))
                    {
                        using (SqlDataReader readerPOS = cmdPOS.ExecuteReader())
                        {
                            // Order and the register-time marker are added only when the query
                            // returned at least one row.
                            if (readerPOS.HasRows)
                            {
                                Response.AddParam("Order", Request.Field("Order"));
                                while (readerPOS.Read())
                                {
                                    // When intNumRecords reaches 1, the current row is not sent.
                                    // TruncatedRecords then holds the count already sent, and
                                    // TruncatedTimestamp the server_time of the first row left
                                    // out.
                                    if (intNumRecords <= 1) //result request limit reached - break
                                    {
                                        Response.AddParam("TruncatedRecords", truncatedRecords.ToString());
                                        //client expects it in DateTime Format, so we need to convert it first to DateTime
                                        DateTime truncst = (DateTime)readerPOS["server_time"];
                                        Response.AddParam("TruncatedTimestamp", truncst.ToString("yyyy-MM-dd HH:mm:ss"));
                                        break;
                                    }
                                    Response.AddParam("idx", ((long)readerPOS["idx"]).ToString());
                                    DateTime regt = (DateTime)readerPOS["register_time"];
                                    Response.AddParam("register_time", regt.ToString("yyyy-MM-dd HH:mm:ss"));
                                    DateTime reqst = (DateTime)readerPOS["server_time"];
                                    Response.AddParam("server_time", reqst.ToString("yyyy-MM-dd HH:mm:ss"));
                                    Response.AddParam("item", DatabaseUtil.GetString(readerPOS, "item"));
                                    Response.AddParam("value_char", DatabaseUtil.GetString(readerPOS, "value_char"));
                                    // Decimal values are sent with two decimals, and a null
                                    // becomes an empty string.
                                    decimal? val = DatabaseUtil.GetDecimal(readerPOS, "value_num");
                                    string strVal = val.HasValue ? val.Value.ToString("F2") : null;
                                    Response.AddParam("value_num", strVal ?? "");
                                    Response.AddParam("receipt_num", DatabaseUtil.GetString(readerPOS, "receipt_no"));
                                    int? reqvalint = DatabaseUtil.GetInt(readerPOS, "register_num");
                                    Response.AddParam("register_num", (reqvalint.HasValue ? reqvalint.ToString() : "") ?? "");
                                    Response.AddParam("cashier", DatabaseUtil.GetString(readerPOS, "cashier"));
                                    decimal? quan = DatabaseUtil.GetDecimal(readerPOS, "quantity");
                                    string strQuan = quan.HasValue ? quan.Value.ToString("F2") : null;
                                    Response.AddParam("quantity", strQuan ?? "");
                                    int? reqterminalint = DatabaseUtil.GetInt(readerPOS, "terminal_num");
                                    // A null terminal number is sent as 0, whereas a null register
                                    // number is sent as an empty string.
                                    Response.AddParam("terminal_num", (reqterminalint.HasValue ? reqterminalint.ToString() : "0") ?? "");
                                    intNumRecords--;
                                    truncatedRecords++;
                                }
                                Response.AddParam("VigilSupportsRegisterTimeSerach", "True"); //if this param is returned, it means that the registertime filter in the client is supported by ZentaDex
                            }
                        }
                    }
                }
            }
        }

        

        /// <summary>
        /// Turns the priority camera-to-register map into terminal and register conditions for one
        /// camera. Each map slot's index is the terminal number, and the slot holds register:camera
        /// pairs separated by semicolons. Example: slot 2 holding 3:5;0:6 gives (terminal_num = 2
        /// AND register_num = 3) for camSearched 4, and (terminal_num = 2) for camSearched 5.
        /// Several matches are joined with OR. No match, or an uninitialized server, yields (1 =
        /// 1), which does not restrict the search.
        /// </summary>
        private string GetCameraPOSRelationSQL(int camSearched)
        {
            string ret = "";

            if (ServerContext.Initialized)
            {
                string[] maps = ServerContext.Settings.POSPriorityCamerasToRegistersMap;
                for (int map = maps.GetLowerBound(0); map <= maps.GetUpperBound(0); map++)
                {
                    string val = maps[map];
                    if (!string.IsNullOrEmpty(val))
                    {
                        var regs = val.Split(';');
                        
                        foreach (string reg in regs)
                        {
                            string[] crmap = reg.Split(':');
                            // A non-numeric register becomes 0, which POSRelationSQLAdd treats as
                            // the whole terminal.
                            int register = NoneExceptionConvert.ToInt32WithDefault(crmap[0], 0);
                            int camNo = NoneExceptionConvert.ToInt32WithDefault(crmap[1], 0) - 1; //the Camera is stored in the settings with a camera index starting with 1, but POSMap with the index starting at 0
                            // camNo > -1 drops pairs whose camera is 0 or not a number.
                            if (camNo > -1 && camNo == camSearched)
                                ret = POSRelationSQLAdd(ret, map, register);

                        }
                    }
                }
            }
            if (string.IsNullOrEmpty(ret))
                ret = "(1 = 1)";

            return " (" + ret + ") ";
        }

        /// <summary>
        /// Appends one terminal condition to the OR chain built so far. A register of 0 or less
        /// matches every register on that terminal.
        /// </summary>
        private string POSRelationSQLAdd(string sql, int terminal, int register)
        {
            string ret = "";

            if (!string.IsNullOrEmpty(sql))
                ret = sql + " OR ";
            if (register > 0)
                ret += "(terminal_num = " + terminal.ToString() + " AND register_num = " + register.ToString() + ")";
            else ret += "(terminal_num = " + terminal.ToString() + ")";
            
            return ret;
        }

        /// <summary>
        /// Builds one list filter from a comma-separated request value. The value goes through
        /// PrepSQL, and each [ becomes [[] so that a bracket matches literally in LIKE. Text fields
        /// become substring matches, so item a,b gives AND (item LIKE '%a%' OR item LIKE '%b%').
        /// Numeric fields keep only parseable entries and use equality, so quantity 1,x,2 with OR
        /// gives OR (quantity = 1 OR quantity = 2). When no items remain, the result is an empty
        /// string.
        /// </summary>
        private string ParseMultipleWhereClauseItems(string list, string fieldName, bool isNumeric, string prependedConjunction)
        {
            string ret = "";
            List<string> items = StringUtil.Explode(DatabaseUtil.PrepSQL(list).Replace("[", "[[]"), ",", false, true, true);
            if (isNumeric)
            { //clean up filter list
                int i = 0;
                while ( i < items.Count )
                {
                    if (double.TryParse(items[i], out _))
                        i++;
                    else items.RemoveAt(i);
                }
            }
            if (items.Count > 0)
            {
                string beginnig;
                string ending;
                if (isNumeric)
                {
                    beginnig = fieldName + " = ";
                    ending = " OR " + beginnig;
                }
                else
                {
                    beginnig = fieldName + " LIKE '%";
                    ending = "%' OR " + beginnig;
                }

                ret = " " + prependedConjunction + " (" + beginnig + string.Join(ending, items.ToArray()) + (isNumeric ? ") " : "%') ");
            }

            return ret;
        }
    }
}
