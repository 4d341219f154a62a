/*
 * Wraps a native CProfiler object and exposes its performance readings as strings through
 * IProfiler. Each property calls ProfilerPInvoke with the handle held by the base class, and each
 * explicit interface method reads the matching property. Either route therefore makes a fresh
 * native call every time, with no caching.
 */
using Vigil.PInvoke.Common;

namespace ATLVIGILLib
{
    public class Profiler : Vigil.PInvoke.AbstractNativeObjectWrapper, IProfiler
    {
        /// <summary>
        /// Creation and deletion of the native profiler are handed to the base as delegates, so the
        /// handle comes from there.
        /// </summary>
        public Profiler() : base(() => ProfilerPInvoke.CProfiler__new(), (ptr) => ProfilerPInvoke.CProfiler__delete(ptr)) { }

        public string CPU { get { return ProfilerPInvoke.CProfiler__get_CPU(m_oNativeHandle); } }
        public string MemUsage { get { return ProfilerPInvoke.CProfiler__get_MemUsage(m_oNativeHandle); } }
        public string MemTotal { get { return ProfilerPInvoke.CProfiler__get_MemTotal(m_oNativeHandle); } }
        public string VigilPrivateBytes { get { return ProfilerPInvoke.CProfiler__get_VigilPrivateBytes(m_oNativeHandle); } }
        public string VigilVirtualBytes { get { return ProfilerPInvoke.CProfiler__get_VigilVirtualBytes(m_oNativeHandle); } }
        public string VigilHandleCount { get { return ProfilerPInvoke.CProfiler__get_VigilHandleCount(m_oNativeHandle); } }
        public string VigilThreadCount { get { return ProfilerPInvoke.CProfiler__get_VigilThreadCount(m_oNativeHandle); } }

        // IProfiler's methods; their names are the getters of the properties above.
        string IProfiler.get_CPU() => CPU;
        string IProfiler.get_MemUsage() => MemUsage;
        string IProfiler.get_MemTotal() => MemTotal;
        string IProfiler.get_VigilPrivateBytes() => VigilPrivateBytes;
        string IProfiler.get_VigilVirtualBytes() => VigilVirtualBytes;
        string IProfiler.get_VigilHandleCount() => VigilHandleCount;
        string IProfiler.get_VigilThreadCount() => VigilThreadCount;
    }
}
