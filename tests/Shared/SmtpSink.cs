// Use: link this file into a test project (<Compile Include="../Shared/SmtpSink.cs" />).
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace ZentaDex.Tests;

/// <summary>An SMTP server on loopback that accepts one message and keeps its recipients and text.</summary>
public sealed class SmtpSink : IDisposable
{
    /// <summary>
    /// Port 0 lets the system choose a free loopback port, which Port reads back once the listener
    /// has started.
    /// </summary>
    readonly TcpListener listener = new(IPAddress.Loopback, 0);
    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;
    public List<string> Recipients { get; } = new();
    public string Data { get; private set; } = "";

    public SmtpSink()
    {
        listener.Start();
        // Only the first connection is served; Recipients and Data fill on this task while the
        // client talks, so they are whole once the client has sent QUIT.
        Task.Run(() =>
        {
            using TcpClient client = listener.AcceptTcpClient();
            using var reader = new StreamReader(client.GetStream(), Encoding.ASCII);
            using var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
            writer.WriteLine("220 sink");
            for (string? line; (line = reader.ReadLine()) != null;)
            {
                // For "RCPT TO:<a@b>" this keeps "<a@b>", brackets included.
                if (line.StartsWith("RCPT TO:"))
                    Recipients.Add(line[8..].Trim());
                if (line == "DATA")
                {
                    writer.WriteLine("354 go on");
                    for (string? text; (text = reader.ReadLine()) != ".";)
                        Data += text + "\n";
                }
                // Every other command, and the end of the message text, is answered 250.
                writer.WriteLine(line == "QUIT" ? "221 bye" : "250 ok");
                if (line == "QUIT")
                    break;
            }
        });
    }

    public void Dispose() => listener.Stop();
}
