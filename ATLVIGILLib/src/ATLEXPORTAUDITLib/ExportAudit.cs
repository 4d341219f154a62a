/*
 * Wraps one native export-audit object whose handle every member passes on. CreateExportAudit
 * turns its managed arrays into array-plus-count pairs for the native call and returns that call's
 * string. StatusString and the integrity check read or use the same native object.
 */
using ATLEXPORTAUDITLib;
using Vigil.PInvoke;
using Vigil.PInvoke.Interfaces;

namespace ATLEXPORTAUDITLib
{
    public class ExportAudit : AbstractNativeObjectWrapper, IExportAudit
    {
        public ExportAudit()
            : base(ExportAuditPInvoke.CExportAudit_new, ExportAuditPInvoke.CExportAudit_delete)
        {
        }

        public string StatusString => ExportAuditPInvoke.CExportAudit_get_StatusString(m_oNativeHandle);

        public string CreateExportAudit(bool bExportSuccess,
      string bstrStartDT,
      string bstrEndDT,
      string bstrAuditDir,
      string bstrCameraName,
      string bstrDvrName,
      string bstrExportDesc,
      string bstrGenField1,
      string bstrGenField2,
      string bstrGenField3,
      string bstrGenField4,
      string bstrLogon,
      string bstrOperatorName,
      int nCamNumber,
      object varrMediaTypes, 
      string[] varrFilenames,
      string bstrRemoteHost,
      string bstrCaseNumber)
        {
            // Anything that is not an int[], null included, becomes an empty array, so the native
            // side gets a count of 0 rather than no array.
            int[] arrMediaTypes = varrMediaTypes as int[] ?? new int[0];
            // varrFilenames has no such fallback: a null array throws NullReferenceException when
            // its Length is read, before the native call runs.
            return ExportAuditPInvoke.CExportAudit_CreateExportAudit(m_oNativeHandle, bExportSuccess, bstrStartDT, bstrEndDT, bstrAuditDir,
          bstrCameraName, bstrDvrName, bstrExportDesc, bstrGenField1, bstrGenField2, bstrGenField3, bstrGenField4,
          bstrLogon, bstrOperatorName, nCamNumber, arrMediaTypes, arrMediaTypes.Length, varrFilenames, varrFilenames.Length,
          bstrRemoteHost, bstrCaseNumber);
        }

        public bool VerifyAuditFileIntegrity(string bstrAuditFile, string bstrHashFile)
        {
            return ExportAuditPInvoke.CExportAudit_VerifyAuditFileIntegrity(m_oNativeHandle, bstrAuditFile, bstrHashFile);
        }
    }
}
