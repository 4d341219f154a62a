/*
 * Declares COM dispatch contracts for file-system work. Path-based calls (temp path, writability,
 * move, directory removal, attributes, mount subscriptions) each take a Port argument.
 * Handle-based calls take an IntPtr file handle for locking, reading, seeking, truncating and
 * writing. IWin32FindData exposes the fields of a directory-search result as properties.
 */
using System;
using System.Runtime.InteropServices;

namespace ATLFILESYSTEMLib;

#region Interfaces

[ComImport,
Guid("51441DD4-7FE5-4830-91C3-ADF7D6F85C92"),
InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IFileSystem
{
	/// <summary>
	/// Binding goes through DispId, so GetTempPath answers to 32 even though it is declared first;
	/// the numbers are not contiguous and must stay matched to their members.
	/// </summary>
	[DispId(32)]
	long GetTempPath(long BufferLength, string lpBuffer, long Port);
	[DispId(8)]
	bool IsDriveWriteable(string pPathName, bool TestDriveHealth, long Port);
	/// <summary>
	/// Offsets and lengths come as low and high halves, as in the Win32 call of the same name; an
	/// offset of 2^32 + 16 is passed as low 16, high 1.
	/// </summary>
	[DispId(14)]
	bool LockFile(IntPtr File, long wFileOffsetLow, long wFileOffsetHigh, long NumberOfBytesToLockLow, long NumberOfBytesToLockHigh);
	[DispId(17)]
	bool MoveFile(string pExistingFileName, string pNewFileName, long Port);
	[DispId(19)]
	bool ReadFile(IntPtr File, IntPtr lpBuffer, long NumberOfBytesToRead, long lpNumberOfBytesRead);
	[DispId(20)]
	bool ReadFileEx(IntPtr File, IntPtr iDistanceToMove, IntPtr lpNewFilePointer, long wMoveMethod, IntPtr lpBuffer, long NumberOfBytesToRead, long lpNumberOfBytesRead);
	[DispId(21)]
	bool ReadZeusFrame(IntPtr File, IntPtr iDistanceToMove, IntPtr lpNewFilePointer, long wMoveMethod, IntPtr lpBuffer, long NumberOfBytesToRead, long lpNumberOfBytesRead, long Channel, IntPtr lpCheckSum);
	[DispId(22)]
	bool RemoveDirectory(string pPathName, bool Recursive, IntPtr StopEvent, long phThread, long BytesToDeletePerMillisecond, long Port);
	[DispId(26)]
	bool SetEndOfFile(IntPtr File);
	[DispId(27)]
	bool SetFileAttributes(string pFileName, long wFileAttributes, long Port);
	[DispId(28)]
	bool SetFilePointerEx(IntPtr File, IntPtr iDistanceToMove, IntPtr lpNewFilePointer, long wMoveMethod);
	[DispId(29)]
	bool UnlockFile(IntPtr File, long wFileOffsetLow, long wFileOffsetHigh, long NumberOfBytesToUnlockLow, long NumberOfBytesToUnlockHigh);
	[DispId(30)]
	bool WriteFile(IntPtr File, IntPtr pBuffer, long NumberOfBytesToWrite, long lpNumberOfBytesWritten);
	[DispId(31)]
	bool SubscribeForMountPoint(string pServer, string pMountPoint, string pSubscriber, bool Unsubscribe, long Port);
	[DispId(33)]
	bool WriteStringToFile(IntPtr File, string pStringToWrite);
}

[ComImport,
Guid("04CCB144-103F-41B6-AD8F-185ED36A7216"),
InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IWin32FindData
{
	[DispId(1)]
	long FileAttributes { get; set; }
	[DispId(2)]
	IntPtr CreationTime { get; set; }
	[DispId(3)]
	IntPtr LastAccessTime { get; set; }
	[DispId(4)]
	IntPtr LastWriteTime { get; set; }
	/// <summary>
	/// The file size is split across two properties: size = FileSizeHigh × 2^32 + FileSizeLow, so
	/// high 1 and low 5 give 4,294,967,301 bytes.
	/// </summary>
	[DispId(5)]
	long FileSizeHigh { get; set; }
	[DispId(6)]
	long FileSizeLow { get; set; }
	[DispId(7)]
	long Reserved0 { get; set; }
	[DispId(8)]
	long Reserved1 { get; set; }
	[DispId(9)]
	IntPtr FileName { get; set; }
	[DispId(10)]
	IntPtr AlternateFileName { get; set; }
}
#endregion
