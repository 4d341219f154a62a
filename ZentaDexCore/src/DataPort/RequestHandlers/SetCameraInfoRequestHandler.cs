/*
 * Applies per-channel camera settings from the request and restarts capture. For each camera it
 * reads the compression, record mode, resolution and push-button PTZ fields, keeping the current
 * setting for any field left empty. It then writes the new arrays back to the settings, calls
 * StartCapture and replies OK.
 */
using ATLREQUESTLib;
using Vigil.Utils;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class SetCameraInfoRequestHandler : RequestHandler
    {
        
        #region constructor

        public SetCameraInfoRequestHandler(ATLPARSERLib.Parser request, System.Net.Sockets.Socket socket, ZentaDexContext serverContext)
            : base(request, socket, serverContext)
        { }

        #endregion

        public override void BuildResponse()
        {
            ServerContext.LogServerItem(Global.GetServerLogItem(GetRemoteHostIP(), Response.CommandString(eCommand.SetCameraInfo), Request.Data.Length, ""), GetRemoteHostIP());

            if (!ServerContext.Initialized)
                return;


            int[] compRatios = ServerContext.Settings.CompressionRatios;
            int[] recModes = ServerContext.Settings.ChannelRecordModes;
            int[] recRes = ServerContext.Settings.RecordResolutions;
            int numCam = ServerContext.Master.CameraCount;
            // The three setting arrays are one-based: camera slots run from 1 to numCam and slot 0
            // stays 0. Request fields are zero-based, so Channel0Compression fills cratios[1].
            // Push-button flags below stay zero-based, like PushButtonPTZ.
            int[] cratios = new int[numCam + 1];
            int[] crecodes = new int[numCam + 1];
            int[] crecres = new int[numCam + 1];
            bool[] pushButton = new bool[numCam];

            for (int ctr = 1; ctr <= numCam; ctr++)
            {
                string str = Request.Field("Channel" + (ctr - 1) + "Compression");
                if (string.IsNullOrEmpty(str))
                {
                    cratios[ctr] = compRatios[ctr];
                }
                else
                {
                    // A non-empty value that is not a number stores 0 rather than keeping the
                    // current setting.
                    cratios[ctr] = NoneExceptionConvert.ToInt32WithDefault(str, 0);
                }

                str = Request.Field("Channel" + (ctr - 1) + "Mode");
                if (string.IsNullOrEmpty(str))
                {
                    crecodes[ctr] = recModes[ctr];
                }
                else
                {
                    crecodes[ctr] = NoneExceptionConvert.ToInt32WithDefault(str, 0);
                }

                str = Request.Field("Channel" + (ctr - 1) + "Resolution");
                if (string.IsNullOrEmpty(str))
                {
                    crecres[ctr] = recRes[ctr];
                }
                else
                {
                    crecres[ctr] = NoneExceptionConvert.ToInt32WithDefault(str, 0);
                }

                str = Request.Field("Channel" + (ctr - 1) + "PushButtonPTZEnabled");
                if (string.IsNullOrEmpty(str))
                {
                    pushButton[ctr - 1] = ServerContext.Settings.PushButtonPTZ[ctr - 1];
                }
                else
                {
                    pushButton[ctr - 1] = NoneExceptionConvert.ToBooleanVerboseWithDefault(str, false);
                }
            }

            // The arrays are replaced whole, and only after every channel has been read, so
            // StartCapture runs with the complete new set of values.
            ServerContext.Settings.CompressionRatios = cratios;
            ServerContext.Settings.ChannelRecordModes = crecodes;
            ServerContext.Settings.RecordResolutions = crecres;
            for (int i = 0; i < numCam; i++)
                ServerContext.Settings.PushButtonPTZ[i] = pushButton[i];
            ServerContext.StartCapture();


            Response.AddParam("Result", "OK");
        }
    }
}
