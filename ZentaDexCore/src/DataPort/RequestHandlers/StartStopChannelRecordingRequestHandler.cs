/*
 * For each camera index, reads a "ChannelNRecording" field and switches recording on that channel
 * on for "True" or off for "False", then logs the change with the channel's camera name. Any other
 * value leaves the channel as it is. When the context is not initialized, the response gets no
 * Result.
 */
using System.Net.Sockets;
using ATLPARSERLib;
using ATLREQUESTLib;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class StartStopChannelRecordingRequestHandler : RequestHandler
    {
        public StartStopChannelRecordingRequestHandler( Parser request, Socket socket, ZentaDexContext serverContext ) : base( request, socket, serverContext )
        {
        }

        public override void BuildResponse()
        {
            string[] drive_letter = null;
            ServerContext.LogServerItem( Global.GetServerLogItem( GetRemoteHostIP(), Response.CommandString( eCommand.StartStopChannelRecording ), Request.Data.Length, "" ), GetRemoteHostIP() );

            if ( ServerContext.Initialized == false )
                return;

            // CameraNames is read at i + 1, so channel 0 uses CameraNames[1]. The array must have
            // at least CameraCount + 1 entries.
            drive_letter = ServerContext.Settings.CameraNames;

            for ( int i = 0; i < ServerContext.CameraCount; i++ )
            {
                // The comparison is exact, so "true" in lowercase is ignored.
                switch ( Request.Field( "Channel" + i.ToString() + "Recording", "" ) )
                {
                    case "True":
                        {
                            ServerContext.Recorder.ChannelActive( i, true );

                            string strDisk = "'" + drive_letter[ i + 1 ] + "'";
                            Global.LogStartStopRecordingExt( false, strDisk, true, GetRemoteHostIP() );
                            break;
                        }
                    case "False":
                        {
                            ServerContext.Recorder.ChannelActive( i, false );

                            string s = "'" + drive_letter[ i + 1 ] + "'";
                            Global.LogStartStopRecordingExt( false, s, false, GetRemoteHostIP() );
                            break;
                        }
                }
            }

            // Result is OK even when no channel field was present.
            Response.AddParam( "Result", "OK" );
        }
    }
}
