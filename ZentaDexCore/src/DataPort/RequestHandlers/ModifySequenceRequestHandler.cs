/*
 * Rewrites the per-monitor camera sequences from a request whose fields repeat for each monitor.
 * For each monitor index below Master.MaxMonitors, a numeric MonNCount resets that monitor's
 * sequence, stores the new count and auto-start flag, and then walks the repeated MonNCameraNumber
 * and MonNDwell fields. Monitors without a numeric count are left unchanged.
 */
using ATLPARSERLib;
using System.Net.Sockets;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class ModifySequenceRequestHandler : RequestHandler
    {
        public ModifySequenceRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            if (!ServerContext.Initialized)
                return;

            int monCount = ServerContext.Master.MaxMonitors;

            for (int i = 0; i < monCount; i++)
            {
                int count;
                if(int.TryParse(Request.Field("Mon" + i.ToString() + "Count", ""), out count))
                {
                    // TryParse has already shown the field is numeric, so this yields the same
                    // value. A count of 0 clears the sequence without storing new camera or dwell
                    // arrays.
                    int camCount = Vigil.Utils.NoneExceptionConvert.ToInt32WithDefault(Request.Field("Mon" + i.ToString() + "Count", ""), 0);
                    bool autoStart = Vigil.Utils.NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("Mon" + i.ToString() + "AutoStart", ""), false);
                    ServerContext.Settings.ClearSequence(i);
                    ServerContext.Settings.SequenceCameraCount[i] = camCount;
                    ServerContext.Settings.SequenceEnabled[i] = autoStart;

                    if (camCount > 0)
                    {
                        int[] seqCams = new int[camCount];
                        int[] seqDwells = new int[camCount];
                        // The cursor is rewound so the walk over the repeated camera and dwell
                        // fields, advanced by MoveNext, starts from the beginning of the request.
                        Request.MoveFirst();

                        camCount = 0;
                        // Reading stops at the declared count or when either field is empty. For
                        // example, Count=3 with only two pairs leaves the third camera and dwell
                        // at 0, while SequenceCameraCount still says 3. Non-numeric values also
                        // become 0.
                        while (camCount < seqCams.Length && Request.Field("Mon" + i.ToString() + "CameraNumber", "") != "" && Request.Field("Mon" + i.ToString() + "Dwell", "") != "")
                        {
                            seqCams[camCount] = Vigil.Utils.NoneExceptionConvert.ToInt32WithDefault(Request.Field("Mon" + i.ToString() + "CameraNumber", ""), 0);
                            seqDwells[camCount] = Vigil.Utils.NoneExceptionConvert.ToInt32WithDefault(Request.Field("Mon" + i.ToString() + "Dwell", ""), 0);
                            camCount++;

                            Request.MoveNext(); 
                        }

                        ServerContext.Settings.SequenceCameras[i] = seqCams;
                        ServerContext.Settings.SequenceDwells[i] = seqDwells;
                    }
                }

                // The cursor is rewound after each monitor, so the next monitor's Count field is
                // read from the start.
                Request.MoveFirst();            
            }
        }
    }
}
