using Avalonia;
using Avalonia.Headless;
using Avalonia.ReactiveUI;

[assembly: AvaloniaTestApplication(typeof(ZentaDex.Settings.UI.Tests.TestApp))]

namespace ZentaDex.Settings.UI.Tests;

/// <summary>Runs the client's own App (its themes and styles) on the headless platform.</summary>
public static class TestApp
{
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>().UseReactiveUI().UseHeadless(new AvaloniaHeadlessPlatformOptions());
}
