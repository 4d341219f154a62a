/*
 * Declares a startable, stoppable connection service with status, UPnP flags, and both blocking
 * and asynchronous connection tests.
 */
namespace ATLVIGILLib;

public interface IVigilConnect
{
    nint get_StatusWnd();
    void put_StatusWnd(nint val);

    bool IsSupportUPnP { get; }

    bool IsUpdating { get; }

    string GetStatus { get; }

    void Start();
    void Stop();

    bool UpdateUPNP { get; }

    int TestVIGILConnect(ref string aliasName);

    void TestVigilConnectAsync(string aliasName);

    void ReportInformation();
}
