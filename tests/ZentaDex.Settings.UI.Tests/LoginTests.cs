/*
 * Tests the client login against a fake data port instead of the real server. DataPort listens on
 * a free loopback port and answers each connection's single request with a fixed record set built
 * by LoginAnswer, recording the parsed requests. The service tests read the returned login fields
 * directly. The window tests drive the login view model in a headless window with PressOK, which
 * runs the dispatcher until a message box appears or the window closes. FreePort supplies a port
 * with nothing listening, for the empty-field and no-server cases.
 */
using Xunit;
using System.Net;
using System.Net.Sockets;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Vigil.Avalonia.ViewModels;
using Vigil.Avalonia.Views;
using ZentaDex.Net;
using ZentaDex.Settings.UI.ViewModels;
using ZentaDex.Settings.UI.Views;

namespace ZentaDex.Settings.UI.Tests;

public class LoginTests
{
    /// <summary>A data port on loopback answering every request with one record set, as the server frames it.</summary>
    sealed class DataPort : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS choose a free port; Port reads it back once the listener has started.
        /// </summary>
        readonly TcpListener listener = new(IPAddress.Loopback, 0);
        /// <summary>
        /// Filled by the background accept loop; the tests read it after the client call has
        /// returned.
        /// </summary>
        public readonly List<VigilParser> Requests = new();
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public DataPort(VigilRequest answer)
        {
            listener.Start();
            Task.Run(async () =>
            {
                // Stopping the listener in Dispose makes the pending accept throw, which ends the
                // loop silently.
                try
                {
                    // One request per connection: each accepted client is read once, sent the same
                    // answer, then disposed.
                    while (true)
                    {
                        using var client = await listener.AcceptTcpClientAsync();
                        using var stream = client.GetStream();
                        Requests.Add((await VigilSocket.ReceiveParserAsync(stream))!);
                        await stream.WriteAsync(VigilSocket.PrepareVigilRequestData(answer));
                    }
                }
                catch (Exception) { }
            });
        }

        public void Dispose() => listener.Stop();
    }

    /// <summary>A login answer shaped like LoginRequestHandler's: one row per permission, then the login fields.</summary>
    static VigilRequest LoginAnswer(string loggedOn, string result, string group = "Administrators", string version = "12.40.0000", params int[] perms)
    {
        var answer = new VigilRequest { ServerCommand = VigilRequest.Command.eLogin };
        foreach (int perm in perms)
        {
            answer.AddParam("GroupName", group);
            answer.AddParam("PermID", perm.ToString());
        }
        answer.AddParam("logged_on", loggedOn);
        if (loggedOn == "True")
        {
            string[] v = version.Split('.');
            answer.AddParam("server_version_major", v[0]);
            answer.AddParam("server_version_minor", v[1]);
            answer.AddParam("server_version_revision", v[2]);
            answer.AddParam("IsLinux", "True");
        }
        answer.AddParam("Result", result);
        return answer;
    }

    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    [Fact]
    public async Task CheckLogin_ReadsAGrantedLogin()
    {
        // Operators granted permissions 50 and 58, with version 12.40.0000.
        using var server = new DataPort(LoginAnswer("True", "OK", "Operators", "12.40.0000", 50, 58));
        var r = await new ZentaDexService { Host = "127.0.0.1", Port = server.Port }.CheckLogin("jo", "pw");

        Assert.True(r.LoggedOn);
        Assert.False(r.UserLocked);
        Assert.Equal("12.40.0000", r.ServerVersion);
        Assert.Equal("Operators", r.GroupName);
        // Operators is not the admin group, so IsAdmin is false even though the login succeeded.
        Assert.False(r.IsAdmin);
        Assert.Equal([50, 58], r.Perms);
        Assert.True(r.IsLinux);
        var request = Assert.Single(server.Requests);
        Assert.Equal("eLogin", request.Field("Command"));
        Assert.Equal("jo", request.Field("UserName"));
        Assert.Equal("pw", request.Field("Password"));
    }

    [Fact]
    public async Task CheckLogin_NoServerGivesNull()
    {
        // Nothing listens on the freed port, so the connection fails and LoggedOn stays null
        // rather than false.
        var r = await new ZentaDexService { Host = "127.0.0.1", Port = FreePort() }.CheckLogin("admin", "x");
        Assert.Null(r.LoggedOn);
    }

    /// <summary>Presses the login window's OK and returns the message it prompts, or null when it closes.</summary>
    internal static async Task<string?> PressOK(AppLoginWindowViewModel vm)
    {
        // The window serves as its own view model's UI service, so any message box opens as a
        // window it owns.
        var window = new AppLoginWindowView { DataContext = vm };
        vm.UIService = window;
        window.Show();
        vm.OnOK();
        // Up to 400 rounds of 25 ms, about 10 s, before a TimeoutException.
        for (int i = 0; i < 400; i++)
        {
            Dispatcher.UIThread.RunJobs();
            // A message box owned by the login window is a prompt: it is dismissed, the window
            // closed, and its text returned.
            if (window.OwnedWindows.OfType<MessageBoxWindowView>().FirstOrDefault() is { DataContext: MessageBoxWindowViewModel box })
            {
                box.OnOK();
                window.Close();
                return box.Message;
            }
            // The window closing without a prompt is the accepted-login outcome.
            if (!window.IsVisible)
                return null;
            await Task.Delay(25);
        }
        throw new TimeoutException();
    }

    [AvaloniaTheory]
    [InlineData(" ", "admin", "pw", "Please enter an IP address.")]
    [InlineData("127.0.0.1", " ", "pw", "Please enter a user name.")]
    [InlineData("127.0.0.1", "admin", "", "Please enter a password.")]
    public async Task LoginWindow_PromptsForAnEmptyField(string ip, string user, string password, string message)
    {
        // A free port means nothing answers, so the expected prompt has to come from checking the
        // empty field itself.
        var vm = new AppLoginWindowViewModel { IPAddress = ip, Port = FreePort(), Username = user, Password = password };
        Assert.Equal(message, await PressOK(vm));
        Assert.False(vm.OK);
    }

    [AvaloniaTheory]
    [InlineData("False", "Failed", "Administrators", "12.40.0000", "Login failed. The User Name or Password is incorrect.")]
    [InlineData("True", "Failed", "Administrators", "12.40.0000", "Login failed. The User Name or Password is incorrect.")]
    [InlineData("False", "Invalid", "Administrators", "12.40.0000", "Maximum login attempts exceeded. Please wait 1 hour before attempting to login again.")]
    [InlineData("True", "OK", "Administrators", "12.30.0000", "This ZentaDex does not support this application.")]
    [InlineData("True", "OK", "Administrators", "9.99.0000", "This ZentaDex does not support this application.")]
    [InlineData("True", "OK", "Operators", "12.40.0000", "This user does not have permission to change settings.")]
    [InlineData("True", "OK", "Operators", "13.00.0000", null)]
    public async Task LoginWindow_ReportsTheServersAnswer(string loggedOn, string result, string group, string version, string? message)
    {
        // Operators hold the Settings permission (50) but no tab, except in the granted case.
        int[] perms = message == null ? [50, 58] : [50];
        // Versions 12.30 and 9.99 are refused as unsupported, while 12.40 gets past the version
        // check to the permission message and 13.00 is accepted.
        using var server = new DataPort(LoginAnswer(loggedOn, result, group, version, perms));
        var vm = new AppLoginWindowViewModel { IPAddress = "127.0.0.1", Port = server.Port, Username = "admin", Password = "pw" };

        Assert.Equal(message, await PressOK(vm));
        // OK is set only in the case that shows no message.
        Assert.Equal(message == null, vm.OK);
    }

    [AvaloniaFact]
    public async Task LoginWindow_ReportsNoServer()
    {
        var vm = new AppLoginWindowViewModel { IPAddress = "127.0.0.1", Port = FreePort(), Username = "admin", Password = "pw" };
        // A refused connection gives the connect-failure prompt rather than a login message.
        Assert.Equal("Failed to connect to ZentaDex. Please check connection details and try again.", await PressOK(vm));
    }
}
