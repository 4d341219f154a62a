/*
 * Holds the details of one video export for audit logging: who exported, from which camera and
 * recorder, over what time range, whether it succeeded, where the files went and on which kinds of
 * drive, plus four free-form generic fields. An audit driver such as LocalExportDriver reads these
 * values and writes the resulting audit file name back into AuditFileName.
 */
namespace ZentaDex.Core.ExportAuditing
{
  using System;
  using System.Collections.Generic;
  using ZentaDex.Core;
  using System.IO;

  internal class ExportAudit
  {
    private const int MAX_GENERIC_FIELDS = 4;
    private List<Global.DriveType> m_colExportedDriveTypes;
    private List<string> m_colExportedFileLocations;
    private readonly string[] m_arrGenericFields = new string[ExportAudit.MAX_GENERIC_FIELDS];

    #region Publics

    public string AuditDirectory { get; set; }
    public string AuditFileName { get; set; }
    public string CameraName { get; set; }
    public int CameraNumber { get; set; }
    public string CaseNumber { get; set; }
    public string Dvr { get; set; }
    public string EndDate { get; set; }
    public string ExportDescription { get; set; }
    public bool ExportSuccess { get; set; }
    public string Logon { get; set; }
    public string Password { get; set; }
    public bool LogonIsValid { get; set; }
    public string OperatorName { get; set; }
    public string StartDate { get; set; }
    public string RemoteClientIp { get; set; }

    /// <summary>
    /// Created empty on first read, so callers can add to it directly; reading it alone does not
    /// make DriveTypesSet true.
    /// </summary>
    public List<Global.DriveType> ExportedDriveTypes
    {
      get {
        if (m_colExportedDriveTypes == null)
        {
          m_colExportedDriveTypes = new List<Global.DriveType>();
        }
        return m_colExportedDriveTypes;
      }
      set {
        m_colExportedDriveTypes = value;
      }
    }

    public List<string> ExportedFileLocations
    {
      get {
        if (m_colExportedFileLocations == null)
        {
          m_colExportedFileLocations = new List<string>();
        }
        return m_colExportedFileLocations;
      }
      set {
        m_colExportedFileLocations = value;
      }
    }

    /// <summary>
    /// True only when drive types were actually supplied; a never-created or empty list tells the
    /// driver to work the types out from the file locations.
    /// </summary>
    public bool DriveTypesSet => m_colExportedDriveTypes != null && m_colExportedDriveTypes.Count > 0;

    /// <summary>
    /// Only indexes 0 to 3 are valid. Any other index reads as an empty string, and writes to it
    /// are ignored.
    /// </summary>
    public string GenericField(int n)
    {
      if (n >= 0 && n < m_arrGenericFields.Length)
      {
        return m_arrGenericFields[n];
      }

      return "";
    }

    public void GenericField(int n, string s)
    {
      if (n >= 0 && n < m_arrGenericFields.Length)
      {
        m_arrGenericFields[n] = s;
      }
    }

    #endregion Publics

    public Global.DriveType GetMediaType(string strExportDrive)
    {
      // A failed lookup on a path that is not a network path is returned as Error.
      Global.DriveType eDriveType = Global.GetDriveType(strExportDrive);
      // UNC ("\\") and VFS ("||") paths that fail lookup are treated as remote.
      if (eDriveType == Global.DriveType.Error && Global.IsNetworkPath(strExportDrive))
      {
        eDriveType = Global.DriveType.Remote;
      }

      return eDriveType;
    }
  }
}
