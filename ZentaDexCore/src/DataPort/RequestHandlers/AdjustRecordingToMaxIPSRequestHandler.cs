/*
 * Handles a request to adjust one channel's recording to its maximum rate. It logs the request
 * with the client address and request size. Then, only once the server is initialized, it calls
 * the recorder for the given channel and answers Result OK.
 */
using System.Net.Sockets;

using ATLPARSERLib;
using ATLREQUESTLib;

using Vigil.Utils;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
	/// <summary>
	/// <c>AdjustRecordingToMaxIPSRequestHandler</c> handles incoming client requests for adjusting channel recording to max IPS.
	/// </summary>
	internal class AdjustRecordingToMaxIPSRequestHandler : RequestHandler
	{
		public AdjustRecordingToMaxIPSRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext)
			: base(request, socket, serverContext)
		{
		}

		public override void BuildResponse()
		{
			// The request is logged before the initialization check, so it is logged even when it
			// is refused.
			ServerContext.LogServerItem(Global.GetServerLogItem(GetRemoteHostIP(), Response.CommandString(eCommand.eAdjustRecordingToMaxIPS), Request.Data.Length, ""), GetRemoteHostIP());

			// Server Not Initialized
			if(!ServerContext.Initialized)
			{
				// No Result parameter is added.
				return;
			}

			// A missing or non-numeric Channel becomes 0.
			ServerContext.Recorder.AdjustRecordingToMaxFPS(NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel"), defaultValue: 0));
			Response.AddParam("Result", "OK");
		}
	}
}
