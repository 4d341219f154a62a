/*
 * Forwards every member to a native connection object created in the constructor, passing the
 * stored handle on each call. Nothing is cached or tracked in managed state, including whether
 * Start or Stop has run.
 */
using System;
using Vigil.PInvoke;

namespace ATLVIGILLib
{
    public class VigilConnect : AbstractNativeObjectWrapper, IVigilConnect
    {
        public VigilConnect() : base(VigilConnectPInvoke.CVigilConnect__new,VigilConnectPInvoke.CVigilConnect__delete)
        {
        }
        
        /// <summary>
        /// The status window is a get_/put_ pair of methods rather than a property. The raw handle
        /// value is passed through unchanged in both directions.
        /// </summary>
        public nint get_StatusWnd()
        {
            return VigilConnectPInvoke.CVigilConnect__get_StatusWnd(this.m_oNativeHandle);
        }
        
        public void put_StatusWnd(nint val)
        {
            VigilConnectPInvoke.CVigilConnect__put_StatusWnd(this.m_oNativeHandle, val);
        }

        public bool IsSupportUPnP { get{ return VigilConnectPInvoke.CVigilConnect__get_IsSupportUPnP(this.m_oNativeHandle); } }

        public bool IsUpdating { get{ return VigilConnectPInvoke.CVigilConnect__get_IsUpdating(this.m_oNativeHandle); } }

        /// <summary>
        /// GetStatus is a property, but each read makes a new native call.
        /// </summary>
        public string GetStatus { get{ return VigilConnectPInvoke.CVigilConnect__get_GetStatus(this.m_oNativeHandle); } }

        public void Start()
        {
            VigilConnectPInvoke.CVigilConnect__Start(this.m_oNativeHandle);
        }
        
        public void Stop()
        {
            VigilConnectPInvoke.CVigilConnect__Stop(this.m_oNativeHandle);
        }

        /// <summary>
        /// Each read of this property calls CVigilConnect__UpdateUPNP, so reading it in a loop or a
        /// debugger watch repeats the native call.
        /// </summary>
        public bool UpdateUPNP { get{ return VigilConnectPInvoke.CVigilConnect__UpdateUPNP(this.m_oNativeHandle); } }

        /// <summary>
        /// aliasName is handed to the native call by value, and this method never assigns it, so
        /// the caller's variable keeps its value.
        /// </summary>
        public int TestVIGILConnect(ref string aliasName)
        {
            return VigilConnectPInvoke.CVigilConnect__TestVIGILConnect(this.m_oNativeHandle, aliasName);
        }
        
        public void TestVigilConnectAsync(string aliasName)
        {
            VigilConnectPInvoke.CVigilConnect__TestVigilConnectAsync(this.m_oNativeHandle, aliasName);
        }
        
        public void ReportInformation()
        {
            VigilConnectPInvoke.CVigilConnect__ReportInformation(this.m_oNativeHandle);
        }
    }
}
