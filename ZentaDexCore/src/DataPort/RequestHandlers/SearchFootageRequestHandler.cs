/*
 * Answers a footage search. It first checks that the server is ready and that the user holds
 * permission 60. It then turns request fields into a query on the DVR events table, filtered by
 * time overlap, record mode, alarm mask and the selected cameras, and ordered by camera and time.
 * The rows go either to a detailed writer, which emits one clamped entry per event into a new
 * response, or to a summary writer, which folds the rows into one entry per camera. Both writers
 * rely on the camera ordering to check each camera's permission once per run of rows.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Vigil.Utils;
using ZentaDex.Core.Users;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    /// <summary>
    /// handler for search footage requests
    /// </summary>
    class SearchFootageRequestHandler : RequestHandler
    {
        #region constructor

        public SearchFootageRequestHandler(ATLPARSERLib.Parser request, System.Net.Sockets.Socket socket, ZentaDexContext serverContext)
            : base(request, socket, serverContext)
        {
        }

        #endregion


        #region RequestHandler overrrides

        /// <summary>
        /// BuildResponse
        /// </summary>
        public override void BuildResponse()
        {
            if (!ServerContext.Initialized)
                return;
            // The last argument tells the lookup whether the request came without a password. A
            // null user or a missing permission returns without building any response content.
            User usr = User.GetUser(Request.Field("UserName"), Request.Field("Password"), false, string.IsNullOrEmpty(Request.Field("Password")));
            if (usr == null || !usr.HasPermission(60))
                return;

            bool closeChannelFile = NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("CloseChannelFile"), false);
            string currenttime = Request.Field("CurrentTime");
            string startTime = Request.Field("StartTime");
            string endTime = Request.Field("EndTime");
            bool detailedSearch = NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("DetailedSearch"), false);


            // Times are shifted only when the client sent its own clock; otherwise the start and
            // end strings reach the query exactly as sent.
            if (currenttime.Length > 0)
            {
                AdjustToAbsolutTime(currenttime, ref startTime, ref endTime);
            }

            // The overlap test keeps any event that ends after the requested start and starts
            // before the requested end, so events that straddle either boundary are included.
            // record_mode packs the three flags as bits: with constant and alarm at 1 and motion
            // at 0 it is 1 + 4 = 5.
            string sql = "SELECT camera_number, start_time, end_time, footage_number_images, (record_constant + record_motion * 2 + record_alarm * 4) AS record_mode FROM [Vigil-DVR].[dbo].[events] WHERE end_time > @startTime AND start_time < @endTime";
            //handle mode filtering
            ATLVIGILLib.eChannelRecordMode mode = (ATLVIGILLib.eChannelRecordMode)NoneExceptionConvert.ToInt32WithDefault(Request.Field("Mode"), 0);
            // A negative Mode skips mode filtering, and a non-negative value that matches none of
            // the three cases adds no condition either.
            if ((int)mode >= 0)
            {
                switch (mode)
                {
                    case ATLVIGILLib.eChannelRecordMode.CR_CONSTANT:
                        sql += " AND record_constant = 1 ";
                        break;
                    case ATLVIGILLib.eChannelRecordMode.CR_MOTION:
                        sql += " AND record_motion = 1 ";
                        break;
                    case ATLVIGILLib.eChannelRecordMode.CR_ALARM:
                        sql += " AND record_alarm = 1";
                        break;
                }
            }
            //handle alarm mask
            int mask = NoneExceptionConvert.ToInt32WithDefault(Request.Field("AlarmMask"), 0);
            // Requiring alarm_mask & mask = mask keeps only events with every bit of the mask set:
            // a mask of 6 passes 6 or 7 but not 2 or 4. Zero or a non-numeric value disables this
            // filter.
            if (mask > 0)
            {
                sql += " AND record_alarm = 1 AND alarm_mask & " + mask.ToString() + " = " + mask.ToString();
            }
            //now handle the camera checkboxes
            bool startedParenth = false;
            // Selected cameras become one parenthesized OR group; for example, Cam0 and Cam2 set
            // to YES give AND (camera_number=0 OR camera_number=2). With no camera selected the
            // group is never opened and all cameras are searched.
            for (int ctr = 0; ctr <= ServerContext.Master.CameraCount - 1; ctr++)
            {
                if (Request.Field("Cam" + ctr.ToString()) == "YES")
                {
                    if (!startedParenth)
                    {
                        sql += " AND (camera_number=" + ctr.ToString();
                        startedParenth = true;
                    }
                    else
                    {
                        sql += " OR camera_number=" + ctr.ToString();
                    }
                    // Channel files of the selected cameras are closed here, before the query
                    // below runs.
                    if (closeChannelFile)
                        ServerContext.Recorder.CloseChannelFile(ctr, true);
                }
            }
            if (startedParenth)
                sql += ")";

            // Both writers depend on this ordering: rows for one camera arrive together and sorted
            // by start time.
            sql += " ORDER BY camera_number, start_time, end_time";

            using (SqlConnection conDVR = DatabaseUtil.GetVigilDvrDB())
            {
                using (SqlCommand cmd = new SqlCommand(sql, conDVR))
                {
                    // Null times are bound as empty strings. Only the two times travel as
                    // parameters; the other filters were concatenated into the text.
                    cmd.Parameters.AddWithValue("@startTime", startTime ?? "");
                    cmd.Parameters.AddWithValue("@endTime", endTime ?? "");
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (detailedSearch)
                            HandleDetailedSearchFootageResults(reader, usr, startTime, endTime);
                        else
                            HandleSearchFootageResults(reader, usr, startTime, endTime);
                    }
                }
            }
        }

        #endregion


        #region private methods
        /// <summary>
        /// Moves the requested range from the client's clock onto the server's, using an offset of
        /// server now minus the client's CurrentTime. Example: the client sends 10:00:00 while the
        /// server reads 10:00:30, so diff is 30 and a start of 09:00:00 becomes 09:00:30. If any of
        /// the three strings fails to parse, both ref values stay as they came.
        /// </summary>
        private void AdjustToAbsolutTime(string remoteTime, ref string startTime, ref string endTime)
        {
            DateTime rt;
            DateTime sdt;
            DateTime edt;
            if (DateTime.TryParse(remoteTime, out rt) && DateTime.TryParse(startTime, out sdt) && DateTime.TryParse(endTime, out edt))
            {

                double diff = (DateTime.Now - rt).TotalSeconds;
                sdt = sdt.AddSeconds(diff);
                edt = edt.AddSeconds(diff);

                startTime = sdt.ToString("yyyy-MM-dd HH:mm:ss");
                endTime = edt.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }

        /// <remarks>
        /// This method (and  HandleSearchFootageResults) requires the client to use the timerange filter in its search.
        /// Otherwise it impossible to determine the requested time boundaries and we return time ranges that are
        /// exceeding the requests boundaries.
        /// </remarks>
        private void HandleDetailedSearchFootageResults(SqlDataReader reader, User usr, string requestStart, string requestEnd)
        {
            // The detailed path replaces Response with a new object whose command is
            // SearchFootageResults and whose encryption follows the incoming request. The summary
            // path writes into the existing Response instead.
            Response = new ATLREQUESTLib.Request();
            Response.InitRowDataHashTable(2000003);
            Response.ServerCommand = ATLREQUESTLib.eCommand.SearchFootageResults;
            Response.EncryptData = Request.WasEncrypted();


            string[] cameraNames = ServerContext.Settings.CameraNames;
            DateTime requestStartTime, requestEndTime;
            // A time that fails to parse leaves DateTime.MinValue, which the clamping below then
            // compares against.
            DateTime.TryParse(requestStart, out requestStartTime);
            DateTime.TryParse(requestEnd, out requestEndTime);

            int lastCam = -1;
            bool userHasPermission = false;

            while (reader.Read())
            {
                // Permission ids step by 100 per camera, and cameras 32 and up are offset by
                // 1000000: camera 5 checks 600 and camera 33 checks 1003400. The result is reused
                // until the camera number changes.
                int cam = (int)reader["camera_number"];            

                //check permissions
                if (lastCam != cam)
                {
                    //local and remote cameras use separate permission ranges
                    userHasPermission = usr.HasPermission((cam < 32 ? 0 : 1000000) + 100 + cam * 100);
                    lastCam = cam;
                }
                if (!userHasPermission)
                    continue;

                // Camera names are offset by one, so camera 0 takes cameraNames[1]. Each event
                // adds its parameters in a fixed order: name, number, start, end and mode.
                Response.AddParam("CameraName", cameraNames[cam + 1]);
                Response.AddParam("CameraNumber", cam.ToString());
                         
                // The event start is raised to the requested start, and below the end is lowered
                // to the requested end. An event from 08:00 to 12:00 searched for 09:00 to 10:00
                // is therefore reported as 09:00 to 10:00.
                DateTime startTime = reader.GetDateTime(reader.GetOrdinal("start_time"));
                //limit footage range to requested time range. This will only work when the client also specified the
                //timerange in its search via the startTime/EndTime parameters. See also the remark on the method header
                startTime = requestStartTime > startTime ? requestStartTime : startTime;
                Response.AddParam("StartTime", startTime.ToString("yyyy-MM-dd HH:mm:ss"));
                DateTime endTime = reader.GetDateTime(reader.GetOrdinal("end_time"));
                //limit footage range to st/et requested times. This will only work when the client also specified the
                //timerange in its search via the startTime/EndTime parameters. See also the remark on the method header
                endTime = requestEndTime < endTime ? requestEndTime : endTime;
                Response.AddParam("EndTime", endTime.ToString("yyyy-MM-dd HH:mm:ss"));
                // This is the packed 1/2/4 value computed in the query.
                Response.AddParam("RecordMode", ((int)reader["record_mode"]).ToString());
            }
        }

        /// <remarks>
        /// This method (and  HandleDetailedSearchFootageResults) requires the client to use the timerange filter in its search.
        /// Otherwise it impossible to determine the requested time boundaries and we return time ranges that are
        /// exceeding the requests boundaries.
        /// </remarks>
        private void HandleSearchFootageResults(SqlDataReader reader, User usr, string requestStart, string requestEnd)
        {            
            string[] cameraNames = ServerContext.Settings.CameraNames;
            DateTime requestStartTime, requestEndTime;
            DateTime.TryParse(requestStart, out requestStartTime);
            DateTime.TryParse(requestEnd, out requestEndTime);

            int lastCam = -1;
            bool userHasPermission = false;
            // One FootageResults per camera number accumulates across all of that camera's rows.
            Dictionary<int, FootageResults> footageResults = new Dictionary<int, FootageResults>();

            while (reader.Read())
            {
                int cam = (int)reader["camera_number"];

                //check permissions
                if (lastCam != cam)
                {
                    //local and remote cameras use separate permission ranges
                    userHasPermission = usr.HasPermission((cam < 32 ? 0 : 1000000) + 100 + cam * 100);
                    lastCam = cam;
                }
                if (!userHasPermission)
                    continue;

                DateTime startTime = reader.GetDateTime(reader.GetOrdinal("start_time"));
                DateTime endTime = reader.GetDateTime(reader.GetOrdinal("end_time"));
                FootageResults result;
                if (footageResults.ContainsKey(cam))
                {
                    result = footageResults[cam];
                }
                else
                {
                    // Because of the query ordering, a camera's first row has its earliest start,
                    // so StartTime is set once from it and raised to the requested start.
                    result = new FootageResults()
                    {
                        CameraName = cameraNames[cam + 1],
                        CameraNumber = cam,
                        StartTime = requestStartTime > startTime ? requestStartTime : startTime
                    };                    
                    footageResults[cam] = result;
                }
                // EndTime is overwritten on every row, which leaves the end of the camera's last
                // row, lowered to the requested end.
                result.EndTime = requestEndTime < endTime ? requestEndTime : endTime;
                result.Frames += (int)reader["footage_number_images"];
                // Frames and seconds are summed from each event's own unclamped times. For
                // example, events of 60 s with 1000 frames and 40 s with 500 frames give TotalSecs
                // 100 and Frames 1500.
                result.TotalSecs += (endTime - startTime).TotalSeconds;
            }

            foreach (FootageResults result in footageResults.Values)
            {
                Response.AddParam("CameraName", result.CameraName);
                Response.AddParam("CameraNumber", result.CameraNumber.ToString());
                Response.AddParam("StartTime", result.StartTime.ToString("yyyy-MM-dd HH:mm:ss"));
                Response.AddParam("EndTime", result.EndTime.ToString("yyyy-MM-dd HH:mm:ss"));
                Response.AddParam("TotalSecs", result.TotalSecs.ToString("F0"));
                Response.AddParam("Frames", result.Frames.ToString());
                // FPS is total frames over total seconds, rounded to a whole number: 1500 / 100
                // gives 15.
                Response.AddParam("FPS", (result.Frames / result.TotalSecs).ToString("F0"));
            }
        }

        /// <summary>
        /// Per-camera accumulator used only by the summary path.
        /// </summary>
        private class FootageResults
        {
            public string CameraName { get; set; }
            public int CameraNumber { get; set; }
            public DateTime StartTime { get; set; }
            public DateTime EndTime { get; set; }
            public double TotalSecs { get; set; }
            public int Frames { get; set; }
        }
        #endregion
    }
}
