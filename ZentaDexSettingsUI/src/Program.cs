/*
 * Entry point. It first handles a one-shot Gmail token mode, and otherwise starts the Avalonia
 * desktop app. Unless AllowMultipleInstances is saved, only one instance may run, enforced by a
 * named mutex; a launch that finds the mutex already taken exits without opening a window.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.ReactiveUI;
using ZentaDex.Settings.UI.Utils;

namespace ZentaDex.Settings.UI;

internal class Program
{
    // Initialization code. Don't use any Avalonia, third-party APIs or any
    // SynchronizationContext-reliant code before AppMain is called: things aren't initialized
    // yet and stuff might break.
    [STAThread]
    public static void Main(string[] args)
    {
        // .Result blocks Main on the check before Avalonia is set up; a true result ends the
        // process without starting the UI.
        if (CheckGmailAuthArgs(args).Result)
            return;

        if (AppSettings.Load().AllowMultipleInstances)
        {
            _ = BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
        }
        else
        {
            // The Global\ prefix puts the name in the machine-wide Windows namespace. createdNew
            // is false when the name already exists, and the mutex is held until the app's
            // lifetime returns, then disposed.
            var mutex = new Mutex(true, @"Global\78E4FB62-C473-42bf-8911-E9B3483D5388", out bool createdNew);
            try
            {
                if (createdNew)
                    _ = BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
            }
            finally
            {
                mutex?.Dispose();
            }
        }
    }

    /// <summary>
    /// Reads option/value pairs like App does and fetches a token, within three minutes, only when
    /// all three Gmail options are non-empty. It then returns true even if no token came back or
    /// the write failed, so the UI never starts in that mode.
    /// </summary>
    private static async Task<bool> CheckGmailAuthArgs(string[] args)
    {
        var queue = new Queue<string>(args);
        var oauthClientId = "";
        var oauthClientSecret = "";
        var gmailAccessTokenOutputFile = "";
        while (queue.Count > 0)
        {
            var arg = queue.Dequeue().ToLower();
            if (!queue.TryDequeue(out string? value))
                break;

            switch (arg)
            {
                case "--gmailclientid": oauthClientId = value; break;
                case "--gmailclientsecret": oauthClientSecret = value; break;
                case "--gmailaccesstokenoutputfile": gmailAccessTokenOutputFile = value; break;
            }
        }
        if (!string.IsNullOrEmpty(oauthClientId) && !string.IsNullOrEmpty(oauthClientSecret) && !string.IsNullOrEmpty(gmailAccessTokenOutputFile))
        {
            using var cts = new CancellationTokenSource(TimeSpan.FromMinutes(3));
            var accessToken = await GoogleAuthUtil.GetGmailAccessToken(oauthClientId, oauthClientSecret, cts.Token);
            if (!string.IsNullOrEmpty(accessToken))
            {
                try
                {
                    // A failed write is swallowed and leaves no output file.
                    File.WriteAllText(gmailAccessTokenOutputFile, accessToken);
                }
                catch { }
            }
            return true;
        }
        return false;
    }

    // Avalonia configuration, don't remove; also used by visual designer.
    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .LogToTrace()
            .UseReactiveUI();
}
