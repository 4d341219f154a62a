/*
 * Binds a native export-audit object. After CExportAudit_new, CreateExportAudit takes the whole
 * audit record in one call and returns a string. get_StatusString returns the object's status
 * text, VerifyAuditFileIntegrity checks an audit file against a hash file, and CExportAudit_delete
 * frees the handle.
 */
using System.Runtime.InteropServices;

namespace ATLEXPORTAUDITLib;

/// <summary>
/// Entry points of the native CExportAudit object in "vigilexportaudit". Instance calls pass the handle from
/// CExportAudit_new first; returned strings are malloc'd copies that the marshaller frees.
/// </summary>
public static class ExportAuditPInvoke
{
    [DllImport("vigilexportaudit", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern nint CExportAudit_new();
    [DllImport("vigilexportaudit", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CExportAudit_delete([In, Out] HandleRef self);
    [DllImport("vigilexportaudit", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CExportAudit_get_StatusString([In, Out] HandleRef self);
    [DllImport("vigilexportaudit", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CExportAudit_CreateExportAudit([In, Out] HandleRef self, bool bExportSuccess, string bstrStartDT, string bstrEndDT, string bstrAuditDir, string bstrCameraName, string bstrDvrName, string bstrExportDesc, string bstrGenField1, string bstrGenField2, string bstrGenField3, string bstrGenField4, string bstrLogon, string bstrOperatorName, int nCamNumber, int[] arrMediaTypes, int arrMediaTypesCount, string[] varrFilenames, int varrFilenamesCount, string bstrRemoteHost, string bstrCaseNumber);
    [DllImport("vigilexportaudit", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CExportAudit_VerifyAuditFileIntegrity([In, Out] HandleRef self, string bstrAuditFile, string bstrHashFile);
}
