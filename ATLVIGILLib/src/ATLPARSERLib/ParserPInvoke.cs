/*
 * Binds a native record parser that holds text data, splits it into records and fields, and keeps
 * a current-record position for each handle. Data is loaded with SetData or added with AppendData
 * and EndData. MoveFirst, MoveNext, MovePrevious, MoveLast, SetCurrentRecord and FindRecord move
 * the position, and the field calls take a field name or an index. Because the position lives in
 * the native object behind the handle from CParser_new, all code using one handle shares it.
 */
using System.Runtime.InteropServices;

namespace ATLPARSERLib;

/// <summary>
/// Entry points of the native CParser object in "vigilparser". Instance calls pass the handle from
/// CParser_new first; returned strings are malloc'd copies that the marshaller frees.
/// </summary>
public static class ParserPInvoke
{
    [DllImport("vigilparser", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern nint CParser_new();
    [DllImport("vigilparser", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CParser_delete([In, Out] HandleRef self);
    [DllImport("vigilparser", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CParser_GetFieldName([In, Out] HandleRef self, int index);
    [DllImport("vigilparser", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CParser_GetData([In, Out] HandleRef self);
    [DllImport("vigilparser", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CParser_SetData([In, Out] HandleRef self, string newVal);
    [DllImport("vigilparser", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CParser_MoveFirst([In, Out] HandleRef self);
    [DllImport("vigilparser", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CParser_MoveNext([In, Out] HandleRef self);
    [DllImport("vigilparser", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CParser_IsEOF([In, Out] HandleRef self);
    [DllImport("vigilparser", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CParser_GetFieldByFieldName([In, Out] HandleRef self, string lpszFieldName);
    [DllImport("vigilparser", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CParser_AppendData([In, Out] HandleRef self, string newVal);
    [DllImport("vigilparser", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CParser_EndData([In, Out] HandleRef self);
    [DllImport("vigilparser", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CParser_MovePrevious([In, Out] HandleRef self);
    [DllImport("vigilparser", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CParser_GetCurrentRecord([In, Out] HandleRef self);
    [DllImport("vigilparser", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CParser_SetCurrentRecord([In, Out] HandleRef self, int newVal);
    [DllImport("vigilparser", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CParser_GetRecordCount([In, Out] HandleRef self);
    [DllImport("vigilparser", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CParser_GetLength([In, Out] HandleRef self);
    [DllImport("vigilparser", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CParser_MoveLast([In, Out] HandleRef self);
    [DllImport("vigilparser", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CParser_ReopenData([In, Out] HandleRef self);
    [DllImport("vigilparser", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CParser_SetField([In, Out] HandleRef self, string bstrFieldName, string bstrValue);
    [DllImport("vigilparser", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CParser_FindRecord([In, Out] HandleRef self, string bstrFieldName, string bstrSearchString, bool bStartFromBeginning, bool bPartialMatch);
    [DllImport("vigilparser", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CParser_Excise([In, Out] HandleRef self, int nFirstRecord, int nLastRecord);
    [DllImport("vigilparser", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CParser_WasEncrypted([In, Out] HandleRef self);
}
