/*
 * Declares the COM dispatch contract for moving one source file to several destinations, with
 * progress, total bytes, thread status and cancellation exposed as properties.
 */
using System;
using System.Runtime.InteropServices;

namespace ATLFILEMOVERLib;

#region Interfaces

[ComImport,
Guid("E363E23A-2886-401C-A627-1FBD37833F8F"),
InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IFileMover
{
	[DispId(1)]
	bool MoveFiles(long nhWndStatus, string strSrcFile, string[] arrDestFiles, bool DeleteSrcFile);

	[DispId(2)]
	long FileMoveProgress { get; }
	[DispId(3)]
	eFileMoverThreadStatus FileMoverThreadStatus { get; }
	[DispId(4)]
	long FileMoveTotalBytes { get; }
	[DispId(5)]
	bool CancelCopy { set; }
}
#endregion

#region enums
/// <summary>
/// Negative values mean the move never ran, 0 means running, and positive values are end states.
/// </summary>
public enum eFileMoverThreadStatus
{
	eHasFailed = -2,
	eNotReady = -1,
	eRunning = 0,
	eEndNormal = 1,
	eEndUserCancel = 2,
	eEndFileNotFound = 3,
	eEndOtherError = 4
}
#endregion
