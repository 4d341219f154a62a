global using Xunit;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Vigil.PInvoke;

namespace ZentaDex.Lib.Tests;

/// <summary>
/// Points the native store (ZENTADEX_STORE) at a fresh folder before the first native call, the same
/// one in the child processes. The variable is set in the C library's environment too, where the
/// native side reads it.
/// </summary>
static class Store
{
    [DllImport("libc", EntryPoint = "setenv")]
    static extern int SetEnv(string name, string value, int overwrite);

    [ModuleInitializer]
    internal static void Init()
    {
        string folder = Environment.GetEnvironmentVariable("ZENTADEX_LIB_TESTS_STORE");
        if (folder == null)
        {
            folder = Path.Combine(Path.GetTempPath(), "zentadex-lib-tests-" + Guid.NewGuid().ToString("N"));
            AppDomain.CurrentDomain.ProcessExit += (_, _) => { if (Directory.Exists(folder)) Directory.Delete(folder, true); };
        }
        Environment.SetEnvironmentVariable("ZENTADEX_LIB_TESTS_STORE", folder);
        Environment.SetEnvironmentVariable("ZENTADEX_STORE", folder);
        SetEnv("ZENTADEX_STORE", folder, 1);
    }

    /// <summary>Runs this assembly again as its own process (see Program) and returns what it printed.</summary>
    public static string RunChild(params string[] args)
    {
        var start = new ProcessStartInfo(Environment.ProcessPath!.EndsWith("dotnet") ? Environment.ProcessPath : "dotnet")
        {
            RedirectStandardOutput = true,
        };
        start.ArgumentList.Add("exec");
        start.ArgumentList.Add(typeof(Store).Assembly.Location);
        foreach (var a in args)
            start.ArgumentList.Add(a);
        using var child = Process.Start(start)!;
        string output = child.StandardOutput.ReadToEnd();
        child.WaitForExit();
        return output;
    }
}

/// <summary>The child process of Store.RunChild: prints a registry string value read the way 001 reads it.</summary>
public static class Program
{
    public static int Main(string[] args)
    {
        Console.Write(RegistryPInvokeUtil.ReadStringValue((int)RegistryHive.LocalMachine, args[0], args[1], "missing"));
        return 0;
    }
}
