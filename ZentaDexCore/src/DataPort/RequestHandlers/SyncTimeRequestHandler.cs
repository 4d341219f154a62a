/*
 * Applies a timezone change and a clock change from the request, each only when its field is
 * non-empty. When both are present, the timezone is set first. There is no initialization check,
 * and Result is OK even if neither field was sent. The Source field and the caller's IP are passed
 * along with each change.
 */
using System.Net.Sockets;
using ATLPARSERLib;
using Vigil.Utils;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class SyncTimeRequestHandler : RequestHandler
    {
        public SyncTimeRequestHandler( Parser request, Socket socket, ZentaDexContext serverContext ) : base( request, socket, serverContext )
        {
        }

        public override void BuildResponse()
        {
            if ( Request.Field( "TimezoneIndex", "" ).Length > 0 )
            {
                // TimezoneIndex is read again here and converted. Its default on bad input comes
                // from NoneExceptionConvert.
                Global.SetTimeZone(
                    NoneExceptionConvert.ToInt32WithDefault( Request.Field( "TimezoneIndex", "" ) )
                    , NoneExceptionConvert.ToBooleanVerboseWithDefault( Request.Field( "AutoDST" ) )
                    , Request.Field( "Source", "" ),
                    GetRemoteHostIP()
                );
            }

            if ( Request.Field( "Timestamp", "" ).Length > 0 )
            {
                // The timestamp is passed through as raw text. TimestampIsUTC tells Global how to
                // interpret it.
                Global.SetServerTime(
                    Request.Field( "Timestamp", "" )
                    , NoneExceptionConvert.ToBooleanVerboseWithDefault( Request.Field( "TimestampIsUTC" ) )
                    , Request.Field( "Source", "" ),
                    GetRemoteHostIP()
                );
            }

            Response.AddParam( "Result", "OK" );
        }
    }
}
