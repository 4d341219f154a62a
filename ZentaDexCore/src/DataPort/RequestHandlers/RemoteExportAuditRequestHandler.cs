/*
 * Answers export audit requests. An "IsAuditReady" operation reports whether the configured audit
 * directory exists and its drive has more than 10 MB free. Any other operation fills an export
 * audit record from the request fields, runs it through an ExportAuditor with a local export
 * driver, and replies with Result OK.
 */
using System.IO;
using System.Net.Sockets;
using ATLPARSERLib;
using Serilog;
using Vigil.Utils;
using ZentaDex.Core.ExportAuditing;


namespace ZentaDex.Core.DataPort.RequestHandlers
{

  internal class RemoteExportAuditRequestHandler : RequestHandler
  {
    #region Methods

    public RemoteExportAuditRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext)
      : base(request, socket, serverContext)
    {
    }
        
    public override void BuildResponse()
    {
      if (Request.Field("Operation", "") == "IsAuditReady")
      {
        Response.AddParam("Operation", "IsAuditReady");

        bool bHasFolder = Directory.Exists(ServerContext.Settings.ExportAuditFileDir);
        bool bHasFreeSpace = false;

        if (!bHasFolder)
          Response.AddParam("ErrorReason", "NoFolder");
        else
        {
          DriveInfo driveInfo = new DriveInfo(ServerContext.Settings.ExportAuditFileDir);
          // Integer division truncates to whole megabytes, so 10.9 MB free becomes 10 and fails
          // the check.
          bHasFreeSpace = (driveInfo.AvailableFreeSpace / 1024L / 1024L) > 10L;

          if (!bHasFreeSpace)
            Response.AddParam("ErrorReason", "NoFreeSpace");
        }

        // Both checks must pass, and the value is sent as "True" or "False".
        Response.AddParam("IsAuditReady", (bHasFreeSpace & bHasFolder).ToString());
      }
      else
      {
        // When the server context is not initialized, no audit runs, yet the reply still reports
        // OK.
        if (ServerContext.Initialized)
        {
          var exportAudit = new Core.ExportAuditing.ExportAudit
          {
            ExportSuccess = NoneExceptionConvert.ToBooleanVerboseWithDefault(
            Request.Field("ExportSuccess", ""), false),
            StartDate = Request.Field("StartDate", ""),
            EndDate = Request.Field("EndDate", ""),
            CameraName = Request.Field("CameraName", ""),
            Dvr = Request.Field("Dvr", ""),
            ExportDescription = Request.Field("ExportDescription", ""),
            Logon = Request.Field("Logon", ""),
            OperatorName = Request.Field("OperatorName", ""),
            CameraNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("CameraNumber", ""), 0),
            CaseNumber = Request.Field("CaseNumber", ""),
            RemoteClientIp = GetRemoteHostIP(),
            AuditDirectory = ServerContext.Settings.ExportAuditFileDir
          };

          exportAudit.GenericField(0, Request.Field("GenericField1", ""));
          exportAudit.GenericField(1, Request.Field("GenericField2", ""));
          exportAudit.GenericField(2, Request.Field("GenericField3", ""));
          exportAudit.GenericField(3, Request.Field("GenericField4", ""));

          // Files are read by index from 0 up to the first empty or missing FileLocation. For
          // example, with entries 0 and 1 present and entry 2 absent, two files are recorded. A
          // missing DriveType defaults to 0, so both lists stay the same length.
          for (int i = 0; Request.Field("FileLocation" + i.ToString(), "").Length > 0; ++i)
          {
            exportAudit.ExportedFileLocations.Add(Request.Field("FileLocation" + i.ToString(), ""));
            exportAudit.ExportedDriveTypes.Add(
              (Global.DriveType)NoneExceptionConvert.ToInt32WithDefault(
                Request.Field("DriveType" + i.ToString(), ""), 0));
          }

          new ExportAuditor().RunAudit(exportAudit, new LocalExportDriver());
        }

        Response.AddParam("Result", "OK");
      }

      return;
    }

    #endregion
  }
}
