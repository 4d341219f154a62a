/*
 * Wraps a native file mover. MoveFiles hands one source path and an array of destination paths to
 * the native object, with a flag that asks for the source to be deleted. The read-only properties
 * report progress, total bytes and thread status, and CancelCopy can be set while the work runs.
 */
using Vigil.PInvoke;
using Vigil.PInvoke.Common;
using Variant = Vigil.PInvoke.Common.Variant;

namespace ATLFILEMOVERLib {
    public class FileMover : AbstractNativeObjectWrapper, IFileMover {
        public FileMover()
            : base(
                FileMoverPInvoke.CFileMover__new,
                FileMoverPInvoke.CFileMover__delete
            ) { }

        public long FileMoveProgress {
            get {
                return FileMoverPInvoke.CFileMover__get_FileMoveProgress(
                    m_oNativeHandle
                );
            }
        }

        public eFileMoverThreadStatus FileMoverThreadStatus {
            get {
                return FileMoverPInvoke.CFileMover__get_FileMoverThreadStatus(
                    m_oNativeHandle
                );
            }
        }

        public long FileMoveTotalBytes {
            get {
                return FileMoverPInvoke.CFileMover__get_FileMoveTotalBytes(
                    m_oNativeHandle
                );
            }
        }

        /// <summary>
        /// Write-only: there is no getter, so the flag cannot be read back through this wrapper.
        /// </summary>
        public bool CancelCopy {
            set {
                FileMoverPInvoke.CFileMover__put_CancelCopy(
                    m_oNativeHandle,
                    value
                );
            }
        }

        /// <summary>
        /// All destination paths travel in a single Variant built from the array; nhWndStatus is
        /// passed as given, and the native bool result is returned.
        /// </summary>
        public bool MoveFiles(long nhWndStatus, string strSrcFile, string[] arrDestFiles, bool DeleteSrcFile) {
            Variant vtDes = VariantSerializer.Serialize(arrDestFiles);
            return FileMoverPInvoke.CFileMover__MoveFiles(m_oNativeHandle, nhWndStatus, strSrcFile, vtDes, DeleteSrcFile);
        }
    }
}
