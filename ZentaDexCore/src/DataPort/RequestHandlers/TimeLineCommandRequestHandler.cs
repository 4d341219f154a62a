/*
 * Answers timeline queries by running one of three stored procedures, chosen by SubCommand:
 * listing days that have video, counting those days, or listing recording spans for a date and
 * camera. SubCommand is echoed back before anything else, so even an unknown command or an
 * uninitialized context gets that echo and nothing more. Each query runs with a 900-second
 * timeout. On success the handler adds Count and Result OK, and an empty result adds neither.
 */
using System.Data.SqlClient;
using System.Net.Sockets;
using ATLPARSERLib;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class TimeLineCommandRequestHandler : RequestHandler
    {
        public TimeLineCommandRequestHandler( Parser request, Socket socket, ZentaDexContext serverContext ) : base( request, socket, serverContext )
        {
        }

        public override void BuildResponse()
        {
            string sSubCommand = Request.Field( "SubCommand", "" );
            Response.AddParam( "SubCommand", sSubCommand );

            if ( ServerContext.Initialized == false )
                return;

            switch ( sSubCommand )
            {
                case "GetDaysofVideo":
                    this.GetDaysofVideo();
                    break;
                case "CountDaysofVideo":
                    this.CountDaysofVideo();
                    break;
                case "GetData":
                    this.GetData();
                    break;
            }
        }

        private void GetDaysofVideo()
        {
            string sSQL = "exec [VIGIL-DVR].[dbo].[sp_timeline_getdaysofvideo]";
            using ( SqlConnection dbConnection = DatabaseUtil.GetVigilDvrDB() )
            {
                // A 900-second timeout is 15 minutes, far longer than the 30-second default of
                // SqlCommand, so long scans of the database can finish.
                using ( SqlCommand dbCommand = new SqlCommand( sSQL, dbConnection ) { CommandTimeout = 900 } )
                {
                    using ( SqlDataReader reader = dbCommand.ExecuteReader() )
                    {
                        // Count is the number of Date parameters written. For example, three rows
                        // give three Date entries and Count=3.
                        int maxCount = 0;
                        // With no rows, neither Count nor Result is added, so the client cannot
                        // tell an empty result from a failure.
                        if ( reader.HasRows )
                        {
                            while ( reader.Read() )
                            {
                                Response.AddParam( "Date", ( ( System.DateTime ) reader[ "date" ] ).ToString( "yyyy-MM-dd HH:mm:ss" ) );
                                maxCount++;
                            }

                            Response.AddParam( "Count", maxCount.ToString() );
                            Response.AddParam( "Result", "OK" );
                        }
                    }
                }
            }
        }

        private void CountDaysofVideo()
        {
            string sSQL = "exec [VIGIL-DVR].[dbo].[sp_timeline_countdaysofvideo]";
            using ( SqlConnection dbConnection = DatabaseUtil.GetVigilDvrDB() )
            {
                using ( SqlCommand dbCommand = new SqlCommand( sSQL, dbConnection ) { CommandTimeout = 900 } )
                {
                    using ( SqlDataReader reader = dbCommand.ExecuteReader() )
                    {
                        // Only the first row is read, and count must be a non-null int column.
                        if ( reader.Read() )
                        {
                            Response.AddParam( "Count", ( ( System.Int32 ) reader[ "count" ] ).ToString() );
                            Response.AddParam( "Result", "OK" );
                        }
                    }
                }
            }
        }

        private void GetData()
        {
            string sSQL = "exec [VIGIL-DVR].[dbo].[sp_timeline_getdata] @date, @camera";
            using ( SqlConnection dbConnection = DatabaseUtil.GetVigilDvrDB() )
            {
                using ( SqlCommand dbCommand = new SqlCommand( sSQL, dbConnection ) { CommandTimeout = 900 } )
                {
                    // Date and Camera are bound as the raw request strings, and the procedure
                    // converts them.
                    dbCommand.Parameters.AddWithValue( "@date", Request.Field( "Date", "" ) );
                    dbCommand.Parameters.AddWithValue( "@camera", Request.Field( "Camera", "" ) );
                    using ( SqlDataReader reader = dbCommand.ExecuteReader() )
                    {
                        if ( reader.HasRows )
                        {
                            int maxCount = 0;

                            while ( reader.Read() )
                            {
                                Response.AddParam( "Camera", ( ( System.Int32 ) reader[ "camera_number" ] ).ToString() );
                                Response.AddParam( "StartTime", ( ( System.DateTime ) reader[ "start_time" ] ).ToString( "yyyy-MM-dd HH:mm:ss" ) );
                                Response.AddParam( "EndTime", ( ( System.DateTime ) reader[ "end_time" ] ).ToString( "yyyy-MM-dd HH:mm:ss" ) );
                                maxCount++;
                            }

                            // Count is the number of span groups written above, one per row.
                            Response.AddParam( "Count", maxCount.ToString() );
                            Response.AddParam( "Result", "OK" );
                        }
                    }
                }
            }
        }
    }
}
