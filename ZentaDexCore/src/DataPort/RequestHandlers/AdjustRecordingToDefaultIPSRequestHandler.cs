using System.Net.Sockets;

using ATLPARSERLib;
using ATLREQUESTLib;

using Vigil.Utils;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
	/// <summary>
	/// <c>AdjustRecordingToDefaultIPSRequestHandler</c> handles incoming client requests for adjusting channel recording to default IPS.
	/// </summary>
	internal class AdjustRecordingToDefaultIPSRequestHandler : RequestHandler
	{
		/// <summary>
		/// <c>AdjustRecordingToDefaultIPSRequestHandler</c> constructor.
		/// </summary>
		/// <param name="request">Request from client</param>
		/// <param name="socket">Socket between client and server</param>
		/// <param name="serverContext">Server object</param>
		public AdjustRecordingToDefaultIPSRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext)
			: base(request, socket, serverContext)
		{
		}

		public override void BuildResponse()
		{
			// Logged before the initialization check, so rejected requests are recorded too.
			ServerContext.LogServerItem(Global.GetServerLogItem(GetRemoteHostIP(), Response.CommandString(ATLREQUESTLib.eCommand.AdjustRecordingToDefaultIPS), Request.Data.Length, ""), GetRemoteHostIP());

			// Server Not Initialized
			if(!ServerContext.Initialized)
			{
				// Returning here leaves the response without a Result parameter.
				return;
			}

			// A missing or unparsable Channel field falls back to channel 0 instead of rejecting
			// the request.
			ServerContext.Recorder.AdjustRecordingToDefaultFPS(NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel"), defaultValue: 0));
			Response.AddParam("Result", "OK");
		}
	}
}
