// Use: link this file (<Compile Include="../Shared/TestServer.cs" />) into a test project that references 001, and
// run with LD_LIBRARY_PATH=stubs/native/build/lib. Create one TestServer per test process (an xunit collection fixture),
// before any other native call: the native store folder is fixed at the first one. Dispose stops the server and its children.
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Vigil.PInvoke;
using ZentaDex.Core.Utils;
using ZentaDex.Net;

namespace ZentaDex.Tests;

/// <summary>
/// The server in this process on free ports, with a fresh ZENTADEX_HOME (store, SQL data, run folder), the SQL
/// Server and VIGIL Connect stand-ins as child processes and, when asked, the integrity stand-in; its mailer program
/// is the mailer stand-in.
/// </summary>
public sealed class TestServer : IDisposable
{
    [DllImport("libc", EntryPoint = "setenv")]
    static extern int SetEnv(string name, string value, int overwrite);

    readonly List<Process> children = new();
    ZentaDex.Core.ZentaDexMain main;

    public static string Root { get; } = FindRoot();
    /// <summary>The build configuration of the running tests (the "bin/&lt;config&gt;" of the test assembly).</summary>
    public static string Configuration { get; } = FindConfiguration();
    public const string DiagnosticsFolder = "/opt/belbeTec/VIGIL/.3x/Diagnostics/";
    public const int AutoFindPort = 4111;

    public string Home { get; }
    public string Store => Path.Combine(Home, "store");
    public bool AutoFind { get; }
    public int DataPort { get; } = FreePort();
    public int LivePort { get; } = FreePort();
    public int PlaybackPort { get; } = FreePort();
    public int CameraControlPort { get; } = FreePort();
    public int DiagnosticPort { get; } = FreePort();
    public int HttpPort { get; } = FreePort();
    public int SqlPort { get; } = FreePort();
    public int VigilConnectPort { get; } = FreePort();
    public const string EasyLinkKey = @"Software\ZENLELIX Tech\Vigil DVR\EasyLink";

    public TestServer(bool autoFind = false, bool integrity = false)
    {
        AutoFind = autoFind;
        Home = Path.Combine(Path.GetTempPath(), "zentadex-test-" + Guid.NewGuid().ToString("N"));
        foreach (string dir in new[] { Store, Path.Combine(Home, "sql"), Path.Combine(Home, "run") })
            Directory.CreateDirectory(dir);
        Directory.CreateDirectory(DiagnosticsFolder);

        SetVariable("ZENTADEX_HOME", Home);
        SetVariable("ZENTADEX_STORE", Store);
        SetVariable("ZENTADEX_SQL_DATA", Path.Combine(Home, "sql"));
        SetVariable("ZENTADEX_SQL_PORT", SqlPort.ToString());
        SetVariable("ZENTADEX_RUN", Path.Combine(Home, "run"));
        SetVariable("ZENTADEX_VC_PORT", VigilConnectPort.ToString());
        SetVariable("PATH", Path.Combine(Root, "stubs", "bin") + ":" + Environment.GetEnvironmentVariable("PATH"));

        // The diagnostic port has no setter: its line goes into the store file before the first native call.
        WriteStoreValue(Store, "SETTINGS", "IPPortDiagnostic", DiagnosticPort.ToString());
        using (var settings = new ATLVIGILLib.Settings())
        {
            settings.IPPortData = DataPort;
            settings.IPPortLive = LivePort;
            settings.IPPortPlayback = PlaybackPort;
            settings.IPPortCameraControl = CameraControlPort;
            settings.IPPortHTTP = HttpPort;
            settings.IPPortRemoteUpdates = FreePort();
            settings.IPPortRemoteReg = FreePort();
            settings.IPPortSmartSearch = FreePort();
            settings.IPPortChat = FreePort();
            settings.IPPortWebBrowser = FreePort();
            settings.AllowAutoDetect = autoFind;
        }
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, @"Software\ZENLELIX Tech\Vigil DVR\Database", "Port", SqlPort);
        RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, RegistryUtil.Subkey, "VigilMailerExe",
            Path.Combine(Root, "stubs", "mailer", "bin", Configuration, "net10.0", "MailerStandIn"));
        RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, EasyLinkKey, "LastWorkingIP", "127.0.0.1");
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, EasyLinkKey, "LastWorkingPort", VigilConnectPort);

        try
        {
            StartChild("sqlserver", "SqlServerStandIn.dll");
            StartChild("vigilconnect", "VigilConnectStandIn.dll");
            WaitFor(() => Connects(SqlPort) && Connects(VigilConnectPort), "the SQL Server and VIGIL Connect stand-ins");
            if (integrity)
                StartChild("integrity", "IntegrityStandIn.dll");
            Start();
        }
        catch
        {
            Dispose();
            throw;
        }
    }

    /// <summary>Starts the server (ZentaDexMain.StartServer) and waits until its data port answers a ping.</summary>
    public void Start()
    {
        // A second bind of the fixed AutoFind port would end the server thread, and this process with it.
        if (AutoFind)
            using (new UdpClient(AutoFindPort)) { }
        main = new ZentaDex.Core.ZentaDexMain();
        main.StartServer();
        WaitFor(() => Ask(new VigilRequest { ServerCommand = VigilRequest.Command.ePingServer })?.Field("Result") == "OK", "the data port");
    }

    /// <summary>Stops the server (ZentaDexMain.StopServer).</summary>
    public void Stop()
    {
        main?.StopServer();
        main = null;
    }

    /// <summary>Sends a request to a port of the server (the data port by default) and returns the answer, or null.</summary>
    public VigilParser Ask(VigilRequest request, int port = 0)
        => VigilSocket.GetParserAsync("127.0.0.1", port == 0 ? DataPort : port, request, 30).GetAwaiter().GetResult();

    /// <summary>Sends a request given as command string and fields to the data port.</summary>
    public VigilParser Ask(string command, params (string Key, string Value)[] fields)
    {
        var request = new VigilRequest();
        request.AddParam("Command", command);
        foreach (var (key, value) in fields)
            request.AddParam(key, value);
        return Ask(request);
    }

    /// <summary>Appends a value line to a native store file, the form the store reads (as for the diagnostic port).</summary>
    public static void WriteStoreValue(string store, string section, string name, string value)
        => File.AppendAllText(Path.Combine(store, "store.txt"), $"V\t{section.Replace(@"\", @"\\")}\t{name}\t{value}\n");

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public static bool Connects(int port)
    {
        try
        {
            using var client = new TcpClient();
            client.Connect(IPAddress.Loopback, port);
            return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }

    public static void WaitFor(Func<bool> condition, string what, int seconds = 60)
    {
        var until = DateTime.UtcNow.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.UtcNow > until)
                throw new TimeoutException($"Waited {seconds} s for {what}.");
            Thread.Sleep(200);
        }
    }

    /// <summary>
    /// Starts a program built under the repository (folder relative to Root) as a child process, output redirected,
    /// with SIGINT at its default (as a terminal's Ctrl-C finds it) even when this process ignores it.
    /// </summary>
    public static Process StartProgram(string folder, string dll)
    {
        var start = new ProcessStartInfo("env") { RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (string arg in new[] { "--default-signal=INT", "dotnet", Path.Combine(Root, folder, "bin", Configuration, "net10.0", dll) })
            start.ArgumentList.Add(arg);
        return Process.Start(start)!;
    }

    void StartChild(string stub, string dll)
    {
        Process child = StartProgram(Path.Combine("stubs", stub), dll);
        child.OutputDataReceived += (_, _) => { };
        child.ErrorDataReceived += (_, _) => { };
        child.BeginOutputReadLine();
        child.BeginErrorReadLine();
        children.Add(child);
    }

    static void SetVariable(string name, string value)
    {
        Environment.SetEnvironmentVariable(name, value);
        SetEnv(name, value, 1);
    }

    static string FindRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (dir != null && !File.Exists(Path.Combine(dir.FullName, "ZentaDex.sln")))
            dir = dir.Parent;
        return dir?.FullName ?? throw new DirectoryNotFoundException("ZentaDex.sln not found above " + AppContext.BaseDirectory);
    }

    static string FindConfiguration()
    {
        string[] parts = AppContext.BaseDirectory.Split(Path.DirectorySeparatorChar, StringSplitOptions.RemoveEmptyEntries);
        int bin = Array.LastIndexOf(parts, "bin");
        return bin >= 0 && bin + 1 < parts.Length ? parts[bin + 1] : "Debug";
    }

    public void Dispose()
    {
        try
        {
            Stop();
        }
        finally
        {
            foreach (Process child in children)
            {
                try { child.Kill(true); child.WaitForExit(5000); } catch (InvalidOperationException) { }
                child.Dispose();
            }
            children.Clear();
            try { Directory.Delete(Home, true); } catch (IOException) { }
        }
    }
}
