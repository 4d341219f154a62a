/*
 * Looks up the priority camera for a POS terminal and register, and returns it as
 * CameraFromRegister.
 */
using System.Net.Sockets;
using ATLPARSERLib;
using ATLREQUESTLib;
using Vigil.Utils;
using ZentaDex.Core.POS;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class GetCameraFromRegisterRequestHandler : RequestHandler
    {
        public GetCameraFromRegisterRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }
        public override void BuildResponse()
        {
            int terminalNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("TerminalNumber", ""), 0);
            int registerNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("RegisterNumber", ""), 0);

            // Incoming numbers are zero-based and are shifted up by one before the lookup. A
            // received 0, and a missing field that defaults to 0, both become 1, while -1 stays
            // -1.
            if (terminalNumber > -1)
                terminalNumber += 1;
            if (registerNumber > -1)
                registerNumber += 1;

            // An uninitialized server returns with no parameters at all, even though the fields
            // were already parsed.
            if (!ServerContext.Initialized) return;

            POSCameras posCameras = new POSCameras();
            int cameraNum = posCameras.GetPriorityCamera(terminalNumber, registerNumber);
            Response.AddParam("CameraFromRegister", cameraNum.ToString());
            Response.AddParam("Result", "OK");
        }
    }
}
