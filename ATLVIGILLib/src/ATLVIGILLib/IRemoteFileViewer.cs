namespace ATLVIGILLib
{
#if DUPLICATE_COPY // another copy of this type is built (see README)
/// <summary>
/// Each daemon is addressed by this enum, so every listening, port and connection setting below
/// applies to one daemon at a time.
/// </summary>
public enum EnumIPDaemon
	{
	ipdAuth,   // Authentication for RemoteFileViewerThread and MediaServer
	ipdCVFV,   // CVFileViewer
	ipdMedia,  // MediaServer
	ipdMJPEG,  // MJPEG
	ipdPTZExP, // Extended PTZ Protocol
	ipdPTZS,   // PTZ Server
	ipdRFV,    // Remote File Viewer/Exporter for VSDK
	ipdUS      // Updater Service
	}

#endif
public interface IRemoteFileViewer
	{
	bool get_Listening(EnumIPDaemon eIpd);
	void set_Listening(EnumIPDaemon eIpd,bool newValue);
	int get_LocalPort(EnumIPDaemon eIpd);
	/// <summary>
	/// cfg is a long, which is 64 bits in C#, so it must match a 64-bit parameter on the native
	/// side.
	/// </summary>
	int get_SessionInfo(EnumIPDaemon nType,long cfg);
	void set_LocalPort(EnumIPDaemon eIpd, int newValue);
	void Disconnect(EnumIPDaemon eIpd, int nConnectionId);
	void set_MaxConnections(EnumIPDaemon eIpd, int newValue);
	void set_MessageWindow(EnumIPDaemon eIpd, long newValue);
	}
}
