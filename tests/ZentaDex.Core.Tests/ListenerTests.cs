/*
 * Exercises the server's secondary listeners and its run as a standalone program, against the
 * shared in-process server from the Server collection fixture. Camera control requests share one
 * open TCP connection, AutoFind is asked over UDP, and the live and playback ports are only probed
 * for a connection. The Ctrl-C test stops the shared server, starts the program on the same store
 * and signals it through libc kill. It then checks the console output, the registry and the log
 * folder, and restarts the shared server in finally so later tests in the collection still find
 * it.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using Vigil.PInvoke;
using ZentaDex.Core.Utils;
using ZentaDex.Net;
using ZentaDex.Tests;

namespace ZentaDex.Core.Tests;

/// <summary>The server's other listeners, and its start and stop as a program.</summary>
[Collection("Server")]
public class ListenerTests(ServerFixture fixture)
{
    /// <summary>
    /// Binds the C library's kill so the test can send SIGINT to the child process. On Unix,
    /// Process.Kill sends SIGKILL, which gives the program no chance to shut down gracefully.
    /// </summary>
    [DllImport("libc", EntryPoint = "kill")]
    static extern int Kill(int pid, int signal);
    /// <summary>
    /// SIGINT's signal number on Linux, the signal a terminal sends for Ctrl-C.
    /// </summary>
    const int SIGINT = 2;

    readonly TestServer server = fixture.Server;

    /// <summary>On the camera control port one connection carries many requests: a preset is set, listed and gone to, and a tour saved.</summary>
    [Fact]
    public void CameraControlPresetsAndTour()
    {
        // Every Send writes on this one stream and waits for its answer before the next, so
        // requests are strictly one at a time.
        using var client = new TcpClient("127.0.0.1", server.CameraControlPort);
        using NetworkStream stream = client.GetStream();
        // Adds the pairs in order, so repeated keys such as TourPreset and TourDwell stay as
        // separate entries in their pairing. It then frames the request and blocks on the parsed
        // reply. The null-forgiving operator means a missing answer surfaces at the first Field
        // call.
        VigilParser Send(params (string Key, string Value)[] fields)
        {
            var request = new VigilRequest();
            foreach (var (key, value) in fields)
                request.AddParam(key, value);
            stream.Write(VigilSocket.PrepareVigilRequestData(request));
            return VigilSocket.ReceiveParserAsync(stream, 30).GetAwaiter().GetResult()!;
        }

        const string ok = "1";   // EnumCCResult.CC_OK
        // Names preset 1 of camera 0 "Door". The two eGotoPreset calls then show that the preset
        // can be reached either by that name or by its number.
        Assert.Equal(ok, Send(("Command", "eSetPreset"), ("CameraNumber", "0"), ("Preset", "1"), ("NewName", "Door")).Field("Result"));
        VigilParser names = Send(("Command", "eGetPresetNames"), ("CameraNumber", "0"));
        Assert.Equal("1", names.Field("NumRows"));
        Assert.Equal("Door", names.Field("Name"));
        Assert.Equal(ok, Send(("Command", "eGotoPreset"), ("CameraNumber", "0"), ("Preset", "Door")).Field("Result"));
        Assert.Equal(ok, Send(("Command", "eGotoPreset"), ("CameraNumber", "0"), ("Preset", "1")).Field("Result"));

        // Sends a two-stop tour, Door dwelling 5 and preset 2 dwelling 7, as alternating pairs.
        // Its own result is not checked, only what eGetPTZTourPresets returns.
        Send(("Command", "eSetPTZTour"), ("CameraNumber", "0"), ("TourPreset", "Door"), ("TourDwell", "5"), ("TourPreset", "2"), ("TourDwell", "7"));
        VigilParser tour = Send(("Command", "eGetPTZTourPresets"), ("CameraNumber", "0"));
        // The reply is read row by row: the first row names Door, and MoveNext steps to the second
        // row, preset 2.
        Assert.Equal("Door", tour.Field("Name"));
        tour.MoveNext();
        Assert.Equal("2", tour.Field("Name"));
    }

    [Fact]
    public void AutoFindAnswersWithSiteAndDataPort()
    {
        string siteName;
        // The expected reply takes the site name from the settings rather than a literal, so it
        // follows whatever the store holds.
        using (var settings = new ATLVIGILLib.Settings())
            siteName = settings.SiteName;
        // Port 0 binds any free local port to receive the reply. The 10 s receive timeout makes a
        // missing answer throw instead of hanging.
        using var udp = new UdpClient(0);
        udp.Client.ReceiveTimeout = 10000;
        byte[] question = Encoding.ASCII.GetBytes("VGLAD_C|IP_Request");
        udp.Send(question, question.Length, "127.0.0.1", TestServer.AutoFindPort);
        var from = new IPEndPoint(IPAddress.Any, 0);
        // The reply is pipe-separated: a tag, the site name, the server's data port, then SERVER.
        Assert.Equal($"VGLAD_S|{siteName}|{server.DataPort}|SERVER", Encoding.ASCII.GetString(udp.Receive(ref from)));
    }

    [Fact]
    public void LiveAndPlaybackListen()
    {
        // Only that a TCP connect succeeds is checked; no protocol is spoken on these ports.
        Assert.True(TestServer.Connects(server.LivePort));
        Assert.True(TestServer.Connects(server.PlaybackPort));
    }

    /// <summary>
    /// The program (006) started on the same store sweeps diagnostic logs untouched for 30 days, stops on Ctrl-C (SIGINT)
    /// with "ZentaDex stopped." and GracefulShutdown written true, so the next start records no ungraceful shutdown.
    /// </summary>
    [Fact]
    public void CtrlCStopsTheProgramGracefully()
    {
        const string key = @"Software\ZenleBex\Vigil DVR";
        // A uniquely named empty log, dated 31 days back so it is past the 30-day sweep age. The
        // GUID keeps it apart from real logs.
        string oldLog = Path.Combine(TestServer.DiagnosticsFolder, $"SVCVigil-test-{Guid.NewGuid():N}.log");
        File.WriteAllText(oldLog, "");
        File.SetLastWriteTimeUtc(oldLog, DateTime.UtcNow.AddDays(-31));
        var output = new StringBuilder();
        // The shared server must be stopped so the program can take the same ports and store.
        server.Stop();
        Process program = TestServer.StartProgram("ZentaDexSvc", "ZentaDexSvc.dll");
        try
        {
            program.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
            program.BeginOutputReadLine();
            // Waits until the program answers a ping on the data port, so startup is finished
            // before the signal is sent.
            TestServer.WaitFor(() => server.Ask(new VigilRequest { ServerCommand = VigilRequest.Command.ePingServer })?.Field("Result") == "OK", "the program's data port");
            // While the program runs, the flag reads false. The default of true makes a missing
            // value fail this check.
            Assert.False(RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, key, "GracefulShutdown", true));

            Kill(program.Id, SIGINT);
            // The 30 s bound fails the test instead of hanging.
            Assert.True(program.WaitForExit(30000));
            // The unbounded wait lets the asynchronous output events finish, so the text collected
            // in output is complete before it is searched.
            program.WaitForExit();
            lock (output)
                Assert.Contains("ZentaDex stopped.", output.ToString());
            // A default of false means only a value actually written as true passes.
            Assert.True(RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, key, "GracefulShutdown", false));
            Assert.False(File.Exists(oldLog));
            Assert.True(File.Exists(Path.Combine(TestServer.DiagnosticsFolder, $"SVCVigil-{DateTime.Now:yyyyMMdd}.log")));
        }
        finally
        {
            // Kills the whole process tree if an assertion failed before exit, so it cannot hold
            // the ports when the shared server restarts.
            if (!program.HasExited)
                program.Kill(true);
            program.Dispose();
            File.Delete(oldLog);
            // Restarting here keeps the collection's server available to later tests whatever
            // happened above.
            server.Start();
        }
        // Read after the restart: an empty value means the restart recorded no ungraceful
        // shutdown.
        Assert.Equal("", RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, key, "LastUngracefulShutdownUTC", ""));
    }
}
