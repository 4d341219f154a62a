/*
 * Returns camera names and capture states for a user, blanking the name of any camera the user
 * lacks permission for. The request is logged before the initialization check. If the user lookup
 * fails, no parameters are sent. IgnoreUserValidation is passed straight through to User.GetUser
 * as ignoreValidation.
 */
using System.Net.Sockets;
using ATLPARSERLib;
using ZentaDex.Core.Users;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class GetCameraNamesForSearchRequestHandler : RequestHandler
    {
        public bool IgnoreUserValidation { get; set; }
        public GetCameraNamesForSearchRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }
        public override void BuildResponse()
        {
            ServerContext.LogServerItem(Global.GetServerLogItem(GetRemoteHostIP(), Response.CommandString(ATLREQUESTLib.eCommand.eREQUEST_CAMERA_NAMES), Request.Data.Length), GetRemoteHostIP());
            if (!ServerContext.Initialized) return;

            User u = User.GetUser(Request.Field("UserName", ""), Request.Field("Password", ""), hashed: false, ignoreValidation: IgnoreUserValidation);
            if (u != null)
            {
                var names = ServerContext.Settings.CameraNames;
                // The loop stops before GetUpperBound(0) and reads names[I + 1], so it covers
                // array slots 1 up to the upper bound minus 1 while naming the channels from zero.
                for (var I = 0; I < names.GetUpperBound(0); I++)
                {
                    // The permission number is 100 + I * 100, plus 1000000 from channel 32 on.
                    // Channel 0 gives 100, channel 5 gives 600, and channel 32 gives 1003300.
                    bool hasPerm = u.HasPermission((I < 32 ? 0 : 1000000) + 100 + (I * 100));
                    Response.AddParam("Channel" + I.ToString() + "Name", hasPerm ? names[I + 1] : "");
                    Response.AddParam("Channel" + I.ToString() + "Capturing", ServerContext.Recorder.IsChannelCapturing(I).ToString());
                }
                Response.AddParam("Result", "OK");
            }
        }
    }
}
