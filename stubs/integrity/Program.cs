// Stand-in for the integrity service, the privileged helper that commands this machine for the
// server (clock, time zone, NTP, kiosk mode, desktop apps, service restarts). It listens on the named
// pipe IntegrityCommunicator uses and answers each request with one framed record set. It changes
// nothing on the machine but these: RestartService of "ZentaDex Service" stops the server (SIGTERM to
// the pid in $ZENTADEX_RUN/server.pid) so the start script starts it again, and the auto-logon file
// operations write or delete the file they name.
using System.Diagnostics;
using System.IO.Pipes;
using System.Text;
using ZentaDex.Net;

const string PipeName = "Vigil to Integrity Service Named Pipe";
string runDir = Environment.GetEnvironmentVariable("ZENTADEX_RUN") ?? "/tmp/zentadex/run";
Console.WriteLine($"Integrity stand-in listening on pipe \"{PipeName}\"");

while (true)
{
    using var pipe = new NamedPipeServerStream(PipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances);
    pipe.WaitForConnection();
    try
    {
        var request = new VigilParser { Data = ReadFrame(pipe) };
        request.DataEnd();
        var reply = Answer(request);
        var bytes = Encoding.UTF8.GetBytes(reply);
        pipe.Write(Encoding.ASCII.GetBytes($"[[{bytes.Length:0000000000}]]"));
        pipe.Write(bytes);
        pipe.Flush();
    }
    catch (Exception ex)
    {
        Console.Error.WriteLine(ex.Message);
    }
}

string Answer(VigilParser request)
{
    string operation = request.Field("Operation", "");
    Console.WriteLine($"{request.Field("Command", "")} {operation}");
    var fields = new List<(string, string)> { ("Command", request.Field("Command", "")), ("Operation", operation), ("Result", "OK") };
    switch (operation)
    {
        case "RestartService" when request.Field("ServiceName", "") == "ZentaDex Service":
            string pidFile = Path.Combine(runDir, "server.pid");
            if (File.Exists(pidFile) && int.TryParse(File.ReadAllText(pidFile).Trim(), out int pid))
                Process.Start("kill", ["-TERM", pid.ToString()])?.WaitForExit();
            break;
        case "IsTimeSyncRunning":
            fields.Add(("IsTimeSyncRunning", "False"));
            break;
        case "GetLastTimeSyncSuccessful":
            // No time server is reachable from here, so no sync has succeeded.
            fields.Add(("GetLastTimeSyncSuccessful", "False"));
            break;
        case "RunDesktopApp":
            fields.Add(("hResult", "NoSession"));
            break;
        case "SaveAutoLogon":
            File.WriteAllText(request.Field("File", ""), $"[AutoLogon]\nVersion={request.Field("Version", "")}\nUser={request.Field("User", "")}\nPassword={request.Field("Password", "")}\n");
            break;
        case "CreatePromiscuousFile":
            // Makes the file readable by every user (the server reads it without privileges).
            if (File.Exists(request.Field("File", "")))
                File.SetUnixFileMode(request.Field("File", ""), File.GetUnixFileMode(request.Field("File", "")) | UnixFileMode.GroupRead | UnixFileMode.OtherRead);
            break;
        case "DeleteAutoLogon":
            File.Delete(request.Field("File", ""));
            break;
    }
    return string.Join((char)4, fields.Select(f => f.Item1)) + (char)5 + string.Join((char)4, fields.Select(f => f.Item2));
}

static string ReadFrame(Stream stream)
{
    var header = new byte[14];
    stream.ReadExactly(header);
    int length = int.Parse(Encoding.ASCII.GetString(header, 2, 10));
    var data = new byte[length];
    stream.ReadExactly(data);
    return Encoding.UTF8.GetString(data);
}
