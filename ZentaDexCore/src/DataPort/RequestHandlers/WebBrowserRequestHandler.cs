/*
 * Makes sure the remote web browser server process is running. When it is absent, the code asks
 * for it to be started through an integrity command. The response carries Result=OK only when the
 * process ends up running.
 */
using ATLPARSERLib;
using ATLREQUESTLib;
using System.IO;
using System.Net.Sockets;
using ZentaDex.Core.VigilServices;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
	class WebBrowserRequestHandler : RequestHandler
	{
		public WebBrowserRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext)
			: base(request, socket, serverContext) { }

		public override void BuildResponse()
		{
			var operation = Request.Field("Operation", "");
			var result = false;
			if (operation == "LaunchRemoteWebBrowserServer")
			{
				result = LaunchRemoteWebBrowserServer();
			}

			// A false result adds no Result, except in the NoSession case, which adds its own.
			if (result)
				Response.AddParam("Result", "OK");
		}

		private bool LaunchRemoteWebBrowserServer()
		{
			// A process that is already running counts as success without any command being sent.
			if (Global.ProcessIsRunning("RemoteWebBrowserServer.exe"))
				return true;

			Request request = new Request();
			request.ServerCommand = eCommand.INTEGRITY_RUN_DESKTOP_APP;
			request.AddParam("Operation", "RunDesktopApp");
			request.AddParam("RunFromVigilExe", true.ToString());
			request.AddParam("ExePath", Path.Combine(Global.VigilFolderPathX86(), "RemoteWebBrowserServer.exe"));

			Parser response;
			if (IntegrityCommunicator.SendIntegrityCommand(request, out response) && response != null)
			{
				if (response.Field("hResult", "") == "NoSession")
				{
					Response.AddParam("Result", "NoSession");
					return false;
				}

				// Success is judged by checking the process again after the command returns, not
				// by the reply's contents.
				return Global.ProcessIsRunning("RemoteWebBrowserServer.exe");
			}
			else
				return false;
		}
	}
}
