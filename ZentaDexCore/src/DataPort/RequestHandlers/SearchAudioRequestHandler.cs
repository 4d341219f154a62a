/*
 * Answers an audio search. After logging the request, a caller whose credentials carry permission
 * 60 gets one AudioFile entry for each recorded audio event on the requested channel that overlaps
 * the time range. Every caller gets a Count of those entries, which is 0 when the server is
 * uninitialized or the permission check fails.
 */
namespace ZentaDex.Core.DataPort.RequestHandlers
{
    using ATLPARSERLib;
    using ATLREQUESTLib;
    using System.Data.SqlClient;
    using System.Net.Sockets;
    using Vigil.Utils;
    using ZentaDex.Core.Utils;

    class SearchAudioRequestHandler : RequestHandler
    {
        public SearchAudioRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext)
        { }
        public override void BuildResponse()
        {
            ServerContext.LogServerItem(Global.GetServerLogItem(GetRemoteHostIP(), Response.CommandString(eCommand.eSearchAudio), Request.Data.Length), GetRemoteHostIP());
            int count = 0;
            // Because && short-circuits, the user lookup runs only once the server is initialized.
            if (ServerContext.Initialized && ZentaDex.Core.Users.User.GetUser(Request.Field("UserName", ""), Request.Field("Password", "")).HasPermission(60))
            {
                string startTime = Request.Field("StartTime", "");
                string endTime = Request.Field("EndTime", "");
                int channel = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""));

                string queryStatement = "SELECT d.directory as footage_directory, e.footage_filename as footage_filename FROM [Vigil-DVR].[dbo].[audioevents] e, [Vigil-DVR].[dbo].[audio_directory] d";
                // Channel is already an int here, so it is concatenated as digits, while the times
                // go in as parameters.
                queryStatement += " WHERE e.directory_id = d.idx AND channel_number = " + channel.ToString();
                // Together with the next line, this selects events that overlap the range. An
                // event from 10:00 to 10:05 matches a search from 10:03 to 10:10, while one ending
                // exactly at the start time is excluded by the strict comparison.
                queryStatement += " AND start_time < @EndTime";
                queryStatement += " AND end_time > @StartTime";
                queryStatement += " ORDER by idx";

                using (SqlConnection vigilDvrDB = DatabaseUtil.GetVigilDvrDB())
                {
                    using (SqlCommand sqlCommand = new SqlCommand(queryStatement, vigilDvrDB))
                    {
                        sqlCommand.Parameters.AddWithValue("@EndTime", endTime ?? "");
                        sqlCommand.Parameters.AddWithValue("@StartTime", startTime ?? "");
                        using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
                        {
                            while (sqlDataReader.Read())
                            {
                                // Each path is the directory text followed directly by the
                                // filename text, with no separator added.
                                Response.AddParam("AudioFile", (string)sqlDataReader["footage_directory"] + (string)sqlDataReader["footage_filename"]);
                                count++;
                            }
                        }
                    }
                }
            }
            Response.AddParam("Count", count.ToString());
        }
    }
}
