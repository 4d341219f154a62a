using System;
using Vigil.PInvoke;
using Vigil.PInvoke.Common;

namespace ATLVIGILLib
{
    /// <summary>
    /// Wraps a native remote viewer object. Each per-daemon operation passes the native handle and
    /// the EnumIPDaemon selector straight to a RemoteViewerPInvoke call, with no checks or caching
    /// on this side.
    /// </summary>
    public class RemoteFileViewer : AbstractNativeObjectWrapper, IRemoteFileViewer
    {
        // We should not allow this delegate to be freed until we free the object, so always save the handle here.
        private ConnectionRequestDelegate ConnectionRequestHandle;

        /// <summary>
        /// The base class gets a factory and a deleter for the native viewer, and the methods below
        /// use m_oNativeHandle from it.
        /// </summary>
        public RemoteFileViewer() : 
            base(
                () => RemoteViewerPInvoke.CRemoteViewer__new(),
                (ptr) => RemoteViewerPInvoke.CRemoteViewer__delete(ptr))
        {
            // Indexed by daemon, this accessor reaches the same native get and put as
            // get_LocalPort and set_LocalPort, so either path reads and writes the same value.
            LocalPort = new PropertyAccessor<EnumIPDaemon, int>(this, (handle, eIpd) => RemoteViewerPInvoke.CRemoteViewer__get_LocalPort(handle, eIpd), (handle, eIpd, newValue) => RemoteViewerPInvoke.CRemoteViewer__put_LocalPort(handle, eIpd, newValue));
        }

        public PropertyAccessor<EnumIPDaemon, int> LocalPort;

        /// <summary>
        /// SessionInfo[daemon, address of a session list buffer] is get_SessionInfo: the native side
        /// fills the buffer and returns the session count.
        /// </summary>
        public SessionInfoAccessor SessionInfo => new SessionInfoAccessor(this);

        /// <summary>
        /// A new accessor is built on each read of SessionInfo. It holds only the viewer reference,
        /// so creating it costs nothing beyond the call it forwards.
        /// </summary>
        public readonly struct SessionInfoAccessor
        {
            private readonly RemoteFileViewer viewer;
            public SessionInfoAccessor(RemoteFileViewer viewer) => this.viewer = viewer;
            /// <summary>
            /// The second index is the buffer address passed as cfg; the result is whatever count
            /// get_SessionInfo returns.
            /// </summary>
            public int this[EnumIPDaemon nType, long cfg] => viewer.get_SessionInfo(nType, cfg);
        }

        public Boolean get_Listening(EnumIPDaemon eIpd)
        {
            return RemoteViewerPInvoke.CRemoteViewer__get_Listening(m_oNativeHandle, eIpd);
        }

        public void set_Listening(EnumIPDaemon eIpd, Boolean newValue)
        {
            RemoteViewerPInvoke.CRemoteViewer__put_Listening(m_oNativeHandle, eIpd, newValue);
        }

        public Int32 get_LocalPort(EnumIPDaemon eIpd)
        {
            return RemoteViewerPInvoke.CRemoteViewer__get_LocalPort(m_oNativeHandle, eIpd);
        }

        public Int32 get_SessionInfo(EnumIPDaemon nType, Int64 cfg)
        {
            return RemoteViewerPInvoke.CRemoteViewer__get_SessionInfo(m_oNativeHandle, nType, cfg);
        }

        public void set_LocalPort(EnumIPDaemon eIpd, Int32 newValue)
        {
            RemoteViewerPInvoke.CRemoteViewer__put_LocalPort(m_oNativeHandle, eIpd, newValue);
        }

        public void Disconnect(EnumIPDaemon eIpd, Int32 nConnectionId)
        {
            RemoteViewerPInvoke.CRemoteViewer__Disconnect(m_oNativeHandle, eIpd, nConnectionId);
        }

        public void set_MaxConnections(EnumIPDaemon eIpd, Int32 newValue)
        {
            RemoteViewerPInvoke.CRemoteViewer__put_MaxConnections(m_oNativeHandle, eIpd, newValue);
        }

        public void set_MessageWindow(EnumIPDaemon eIpd, Int64 newValue)
        {
            RemoteViewerPInvoke.CRemoteViewer__put_MessageWindow(m_oNativeHandle, eIpd, newValue);
        }

        public void RegisterConnectionRequestCallback(ConnectionRequestDelegate callback)
        {
            // The field is assigned before registration, so the delegate is already referenced
            // from this object when native code receives it.
            ConnectionRequestHandle = callback;
            RemoteViewerPInvoke.CRemoteViewer__RegisterConnectionRequestCallback(m_oNativeHandle, ConnectionRequestHandle);
        }

        public void ResetConnectionRequestCallback()
        {
            // Only the native registration is cleared; the field still holds the last delegate
            // until this object is gone.
            RemoteViewerPInvoke.CRemoteViewer__ResetConnectionRequestCallback(m_oNativeHandle);
        }
    }
}
