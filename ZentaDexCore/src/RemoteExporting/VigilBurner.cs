/*
 * Drives an external burner program over a local named pipe called "VigilBurner". Each public call
 * builds a Request with an Operation field, plus the burn request id where needed. It opens a
 * fresh pipe connection, waiting up to 10 seconds, and sends the request through
 * NetworkUtil.SendRequest. A reply whose Result field is "OK" counts as success.
 * ExecuteBurnRequest first starts the burner executable. UpdateStatus copies the status and prompt
 * text into the BurnRequest. The other calls ask the burner to close exporter windows or to answer
 * a prompt. Every public call logs any exception and returns false. Dispose asks any running
 * burner to shut down, waits up to about 5 seconds, and then kills whatever remains.
 */
using ATLREQUESTLib;
using Serilog;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.RemoteExporting;

internal class VigilBurner : IDisposable
{
    private bool disposedValue;

    public bool ExecuteBurnRequest(BurnRequest burnRequest)
    {
        try
        {
            // The burner is started without waiting for it. The pipe Connect below gives the new
            // process up to 10 seconds to open its pipe server.
            Process.Start(GetVigilBurnerExe());

            Request request = new Request();
            request.AddParam("Operation", "BurnRequest");
            request.AddParam("BurnRequestId", burnRequest.BurnRequestId);
            request.AddParam("DeleteSourceFilesOnCompletion", burnRequest.DeleteSourceFilesOnCompletion.ToString());
            // Items are numbered from 1. With two items this adds SourceFile1, DestinationFile1,
            // SourceFile2 and DestinationFile2, taken from BurnItems[0] and BurnItems[1].
            for (int i = 1; i <= burnRequest.BurnItems.Count; i++)
            {
                request.AddParam($"SourceFile{i}", burnRequest.BurnItems[i - 1].SourceFile);
                request.AddParam($"DestinationFile{i}", burnRequest.BurnItems[i - 1].DestinationFile);
            }

            using NamedPipeClientStream burnPipe = GetVigilBurnerPipe();
            // The using declaration closes the pipe when the method returns, after the reply has
            // been read.
            ATLPARSERLib.Parser reply = NetworkUtil.SendRequest(request, burnPipe);
            // A null reply, or any Result other than "OK", yields false.
            return reply?.Field("Result", "") == "OK";
        }
        catch (Exception ex)
        {
            Log.Error(ex.ToString());
        }

        return false;
    }

    public bool UpdateStatus(BurnRequest burnRequest)
    {
        try
        {
            Request request = new Request();
            request.AddParam("Operation", "GetBurnStatus");
            request.AddParam("BurnRequestId", burnRequest.BurnRequestId);

            using NamedPipeClientStream burnPipe = GetVigilBurnerPipe();
            ATLPARSERLib.Parser reply = NetworkUtil.SendRequest(request, burnPipe);
            // On failure the BurnRequest is left unchanged.
            if (reply?.Field("Result", "") == "OK")
            {
                // A missing field is read as an empty string.
                burnRequest.CurrentStatus = reply.Field("CurrentStatus", "");
                burnRequest.BurnerPromptText = reply.Field("BurnerPromptText", "");
                return true;
            }
            else
            {
                return false;
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex.ToString());
        }
        return false;
    }

    public bool KillExporterWindows(BurnRequest burnRequest)
    {
        try
        {
            Request request = new Request();
            request.AddParam("Operation", "KillExporterWindows");
            request.AddParam("BurnRequestId", burnRequest.BurnRequestId);

            using NamedPipeClientStream burnPipe = GetVigilBurnerPipe();
            ATLPARSERLib.Parser reply = NetworkUtil.SendRequest(request, burnPipe);
            return reply?.Field("Result", "") == "OK";
        }
        catch (Exception ex)
        {
            Log.Error(ex.ToString());
        }

        return false;
    }

    public bool ConfirmExporterPrompt(BurnRequest burnRequest, bool accept)
    {
        try
        {
            Request request = new Request();
            request.AddParam("Operation", "ConfirmExporterPrompt");
            request.AddParam("BurnRequestId", burnRequest.BurnRequestId);
            // bool.ToString sends "True" or "False".
            request.AddParam("Accept", accept.ToString());

            using NamedPipeClientStream burnPipe = GetVigilBurnerPipe();
            ATLPARSERLib.Parser reply = NetworkUtil.SendRequest(request, burnPipe);
            return reply?.Field("Result", "") == "OK";
        }
        catch (Exception ex)
        {
            Log.Error(ex.ToString());
        }

        return false;
    }

    private void ShutDownBurner()
    {
        try
        {
            Request request = new Request();
            request.AddParam("Operation", "ShutDown");

            using NamedPipeClientStream burnPipe = GetVigilBurnerPipe();
            // The reply is ignored; this method has no result to report.
            NetworkUtil.SendRequest(request, burnPipe);
        }
        catch (Exception ex)
        {
            Log.Error(ex.ToString());
        }
    }

    private string GetVigilBurnerExe()
    {
        // The same search order as the AVI exporter: the VigilBurnerExe registry value, the app
        // folder, the x86 Vigil folder, then both Program Files folders.
        string[] potentialPaths = new string[]
        {
            RegistryUtil.ReadStringValue(Vigil.PInvoke.RegistryHive.CurrentUser, @"Software\ZENLELIX Tech\Vigil DVR", @"VigilBurnerExe", ""),
            System.IO.Path.Combine(Global.GetAppPath(), @"VigilBurner\VigilBurner.exe"),
            System.IO.Path.Combine(Global.VigilFolderPathX86(), @"VigilBurner\VigilBurner.exe"),
            System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"VIGIL\VigilBurner\VigilBurner.exe"),
            System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"VIGIL\VigilBurner\VigilBurner.exe"),
        };
        foreach (string potentialPath in potentialPaths)
        {
            if (!string.IsNullOrEmpty(potentialPath) && System.IO.File.Exists(potentialPath))
            {
                return potentialPath;
            }
        }

        // if we can't find it, return the default exe name and hope for the best
        return "VigilBurner.exe";
    }

    private NamedPipeClientStream GetVigilBurnerPipe()
    {
        NamedPipeClientStream burnPipe = new NamedPipeClientStream(
            ".", "VigilBurner", PipeDirection.InOut);
        // Connect throws TimeoutException after 10000 ms when no server is listening. Each
        // caller's catch turns that into a logged error and a false result.
        burnPipe.Connect(10000);
        return burnPipe;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                // Every error during shutdown is swallowed, so Dispose does not throw.
                try
                {
                    // Processes are matched by the resolved file name without its extension. Any
                    // process with that name counts, not only one started by this class.
                    Process[] burnerProcesses = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(GetVigilBurnerExe()));
                    if (burnerProcesses.Length > 0)
                    {
                        // Shutdown is requested only when such a process exists, because otherwise
                        // the pipe connect would wait the full 10 seconds.
                        ShutDownBurner();
                        DateTime sentTime = DateTime.UtcNow;
                        // Polls every 500 ms, for up to 5 seconds, for the burner to exit on its
                        // own.
                        while((Process.GetProcessesByName(Path.GetFileNameWithoutExtension(GetVigilBurnerExe())).Length != 0)
                            && (DateTime.UtcNow - sentTime).TotalSeconds < 5)
                        {
                            Thread.Sleep(500);
                        }
                        foreach (Process burnerProcess in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(GetVigilBurnerExe())))
                        {
                            // Any process still running after the grace period is killed, with a
                            // 500 ms pause after each kill.
                            burnerProcess.Kill();
                            Thread.Sleep(500);
                        }
                    }
                }
                catch
                {
                }
            }

            // This is set even when cleanup failed, so a second Dispose does nothing.
            disposedValue = true;
        }
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
    }
}
