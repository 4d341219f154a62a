using System.Net;
using System.Net.Sockets;
using System.Text;
using ZentaDex.Net;

namespace ZentaDex.Net.Tests;

public class VigilSocketTests
{
    /// <summary>Answers one request on loopback with the given reply bytes and hands back what it read.</summary>
    static async Task<string> ServeOnce(TcpListener listener, Func<string, byte[]> reply)
    {
        using var client = await listener.AcceptTcpClientAsync();
        var stream = client.GetStream();
        var header = new byte[14];
        await stream.ReadExactlyAsync(header);
        var body = new byte[int.Parse(Encoding.ASCII.GetString(header, 2, 10))];
        await stream.ReadExactlyAsync(body);
        string request = Encoding.UTF8.GetString(body);
        await stream.WriteAsync(reply(request));
        return request;
    }

    static VigilRequest Answer()
    {
        var answer = new VigilRequest { ServerCommand = VigilRequest.Command.eCheckServer };
        answer.AddParam("Result", "1");
        answer.AddParam("Name", "cam1");
        answer.AddParam("Name", "cam2");
        return answer;
    }

    [Theory]
    [InlineData(false, "admin")]
    [InlineData(true, "admin")]
    [InlineData(false, "José")]
    public async Task GetParserAsyncReturnsTheParsedAnswer(bool compressed, string user)
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var server = ServeOnce(listener, _ => VigilSocket.PrepareVigilRequestData(Answer(), compressed));

            var req = new VigilRequest { ServerCommand = VigilRequest.Command.eCheckServer };
            req.AddParam("Username", user);
            var p = await VigilSocket.GetParserAsync("127.0.0.1", port, req, 10);

            var sent = new VigilParser { Data = await server };
            sent.DataEnd();
            Assert.Equal("eCheckServer", sent.Field("Command"));
            Assert.Equal(user, sent.Field("Username"));

            Assert.NotNull(p);
            Assert.Equal("eCheckServer", p.Field("Command"));
            Assert.Equal("1", p.Field("Result"));
            Assert.Equal("cam1", p.Field("Name"));
            p.MoveNext();
            Assert.Equal("cam2", p.Field("Name"));
        }
        finally
        {
            listener.Stop();
        }
    }

    [Fact]
    public async Task GetParserAsyncReturnsNullWhenNothingListens()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        var req = new VigilRequest { ServerCommand = VigilRequest.Command.eCheckServer };
        Assert.Null(await VigilSocket.GetParserAsync("127.0.0.1", port, req, 5));
    }
}
