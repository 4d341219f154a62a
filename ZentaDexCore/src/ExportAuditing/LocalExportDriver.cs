/*
 * Writes a local export audit record through the ATLEXPORTAUDITLib component. It pairs each
 * exported file location with a drive type and stores the returned audit file name on the
 * ExportAudit.
 */
namespace ZentaDex.Core.ExportAuditing
{
  class LocalExportDriver : IExportAudit
  {
    public bool AuditRequired()
    {
      return true;
    }

    public void RunAudit(ExportAudit oExportAudit)
    {
      // With no exported file locations nothing is written and AuditFileName keeps its old value.
      if(oExportAudit.ExportedFileLocations.Count > 0)
      {
        ATLEXPORTAUDITLib.ExportAudit oAudit = new ATLEXPORTAUDITLib.ExportAudit();

        Global.DriveType[] extDriveTypes = new Global.DriveType[oExportAudit.ExportedFileLocations.Count];
        string[] extDriveLetters = new string[oExportAudit.ExportedFileLocations.Count];

        for (int i = 0; i < oExportAudit.ExportedFileLocations.Count; i++)
        {
          // Drive types are derived from the file locations only when the caller supplied none.
          // Supplied types are copied in afterwards by index.
          if (!oExportAudit.DriveTypesSet)
          {
            extDriveTypes[i] = GetExportDriveType(oExportAudit.ExportedFileLocations[i]);
          }
          extDriveLetters[i] = oExportAudit.ExportedFileLocations[i];
        }

        if (oExportAudit.DriveTypesSet)
        {
          for (int i = 0; i < oExportAudit.ExportedDriveTypes.Count; i++)
          {
            extDriveTypes[i] = oExportAudit.ExportedDriveTypes[i];
          }
        }

        oExportAudit.AuditFileName = oAudit.CreateExportAudit(
            oExportAudit.ExportSuccess,
            oExportAudit.StartDate,
            oExportAudit.EndDate,
            oExportAudit.AuditDirectory,
            oExportAudit.CameraName,
            oExportAudit.Dvr,
            oExportAudit.ExportDescription,
            oExportAudit.GenericField(0),
            oExportAudit.GenericField(1),
            oExportAudit.GenericField(2),
            oExportAudit.GenericField(3),
            oExportAudit.Logon,
            oExportAudit.OperatorName,
            oExportAudit.CameraNumber,
            extDriveTypes,
            extDriveLetters,
            oExportAudit.RemoteClientIp,
            oExportAudit.CaseNumber);
      }
    }

    /// <summary>
    /// Network paths count as remote. Otherwise the first three characters name the drive root, so
    /// E:\Exports\clip.avi is looked up as E:\; the path therefore needs at least three characters.
    /// </summary>
    private Global.DriveType GetExportDriveType(string sDrive)
    {
      if (Global.IsNetworkPath(sDrive))
      {
        return Global.DriveType.Remote;
      }

      return Global.GetDriveType(sDrive.Substring(0, 3));
    }
  }
}
