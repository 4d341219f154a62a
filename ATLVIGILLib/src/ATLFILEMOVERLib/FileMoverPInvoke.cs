/*
 * Binds a native file mover that copies a source file to a destination given as a Variant and can
 * delete the source afterwards. MoveFiles does the work. The progress, total-byte and
 * thread-status getters read state from the same handle, and put_CancelCopy sets a cancel flag on
 * it.
 */
using System.Runtime.InteropServices;
using Vigil.PInvoke.Common;

namespace ATLFILEMOVERLib;

/// <summary>
/// Entry points of the native CFileMover object in "vigilfilemover". Instance calls pass the handle from
/// CFileMover__new first; returned strings are malloc'd copies that the marshaller frees.
/// </summary>
public static class FileMoverPInvoke
{
    [DllImport("vigilfilemover", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern nint CFileMover__new();
    [DllImport("vigilfilemover", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CFileMover__delete([In, Out] HandleRef self);
    [DllImport("vigilfilemover", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern long CFileMover__get_FileMoveProgress([In, Out] HandleRef self);
    /// <summary>
    /// The enum return is read as its underlying integer type, so its values must match the native
    /// enumeration value for value.
    /// </summary>
    [DllImport("vigilfilemover", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern eFileMoverThreadStatus CFileMover__get_FileMoverThreadStatus([In, Out] HandleRef self);
    [DllImport("vigilfilemover", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern long CFileMover__get_FileMoveTotalBytes([In, Out] HandleRef self);
    [DllImport("vigilfilemover", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CFileMover__put_CancelCopy([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// nhWndStatus carries a window handle widened to 64 bits. vtDes is passed by value as the
    /// shared Variant type, so its managed layout must match the native argument. DeleteSrcFile and
    /// the result cross as 4-byte BOOLs.
    /// </summary>
    [DllImport("vigilfilemover", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CFileMover__MoveFiles([In, Out] HandleRef self, long nhWndStatus, string strSrcFile, Variant vtDes, bool DeleteSrcFile);
}
