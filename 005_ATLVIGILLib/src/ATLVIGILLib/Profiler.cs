using Vigil.PInvoke.Common;

namespace ATLVIGILLib
{
    /// <summary>
    /// Wraps one native CProfiler instance. Creation and deletion are tied to this object's
    /// lifetime through the base wrapper.
    /// </summary>
    public class Profiler : Vigil.PInvoke.AbstractNativeObjectWrapper, IProfiler
    {
        public Profiler() : base(() => ProfilerPInvoke.CProfiler__new(), (ptr) => ProfilerPInvoke.CProfiler__delete(ptr)) { }

        /// <summary>
        /// Every getter returns a string formatted by the native profiler, not a number. Parse
        /// these values, do not cast them, and expect the units and format the native side chooses.
        /// </summary>
        public string get_CPU() { return ProfilerPInvoke.CProfiler__get_CPU(m_oNativeHandle); }
        public string get_MemUsage() { return ProfilerPInvoke.CProfiler__get_MemUsage(m_oNativeHandle); }
        public string get_MemTotal() { return ProfilerPInvoke.CProfiler__get_MemTotal(m_oNativeHandle); }
        public string get_VigilPrivateBytes() { return ProfilerPInvoke.CProfiler__get_VigilPrivateBytes(m_oNativeHandle); }
        public string get_VigilVirtualBytes() { return ProfilerPInvoke.CProfiler__get_VigilVirtualBytes(m_oNativeHandle); }
        public string get_VigilHandleCount() { return ProfilerPInvoke.CProfiler__get_VigilHandleCount(m_oNativeHandle); }
        public string get_VigilThreadCount() { return ProfilerPInvoke.CProfiler__get_VigilThreadCount(m_oNativeHandle); }
    }
}
