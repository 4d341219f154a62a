/*
 * Wraps a native configuration import and export object. Paths and flags are set as properties,
 * and ExportConf and ImportConf run with no arguments and return nothing. Status and ErrorCode are
 * read-only views of the native object's state.
 */
using ATLVIGILCONFLib;
using Vigil.PInvoke;
using Vigil.PInvoke.Interfaces;

namespace ATLVIGILCONFLib
{
    public class VigilConf : AbstractNativeObjectWrapper, IVigilConf
    {
        public VigilConf()
            : base(VigilConfPInvoke.CVigilConf__new, VigilConfPInvoke.CVigilConf__delete)
        {
        }

        public string Filename
        {
            get => VigilConfPInvoke.CVigilConf__get_Filename(m_oNativeHandle);
            set => VigilConfPInvoke.CVigilConf__put_Filename(m_oNativeHandle, value);
        }

        public void ExportConf()
        {
            VigilConfPInvoke.CVigilConf__ExportConf(m_oNativeHandle);
        }

        public void ImportConf()
        {
            VigilConfPInvoke.CVigilConf__ImportConf(m_oNativeHandle);
        }

        public eVigilConfStatus Status => VigilConfPInvoke.CVigilConf__get_Status(m_oNativeHandle);
        public eVigilConfErrorCode ErrorCode => VigilConfPInvoke.CVigilConf__get_ErrorCode(m_oNativeHandle);
        /// <summary>
        /// UpdateHwnd, SilentMode and IgnoreVersionCheck are write-only; their current values
        /// cannot be read back through this wrapper.
        /// </summary>
        public int UpdateHwnd { set => VigilConfPInvoke.CVigilConf__put_UpdateHwnd(m_oNativeHandle, value); }
        public string TempFileName
        {
            get => VigilConfPInvoke.CVigilConf__get_TempFileName(m_oNativeHandle);
            set => VigilConfPInvoke.CVigilConf__put_TempFileName(m_oNativeHandle, value);
        }
        public bool SilentMode { set => VigilConfPInvoke.CVigilConf__put_SilentMode(m_oNativeHandle, value); }
        public bool IgnoreVersionCheck { set => VigilConfPInvoke.CVigilConf__put_IgnoreVersionCheck(m_oNativeHandle, value); }

        /// <summary>
        /// Unlike the import and export calls, this method takes its output path as an argument and
        /// reports success as a bool.
        /// </summary>
        public bool ExtractRegistryFile(string strOutputFile)
        {
            return VigilConfPInvoke.CVigilConf__ExtractRegistryFile(m_oNativeHandle, strOutputFile);
        }
    }
}
