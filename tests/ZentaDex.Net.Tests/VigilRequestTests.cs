using ZentaDex.Net;

namespace ZentaDex.Net.Tests;

public class VigilRequestTests
{
    [Fact]
    public void RowsWrittenByRequestReadBackThroughParser()
    {
        var req = new VigilRequest { ServerCommand = VigilRequest.Command.SERVERS_CHANGE_CONNECT };
        req.AddParam("Result", "1");
        req.AddParam("Name", "first");
        req.AddParam("Name", "");        // same key: a second row
        req.AddParam("Extra", "x");
        req.AddParam("Name", "third");   // third row, no Extra

        var p = new VigilParser { Data = req.Data };
        p.DataEnd();

        // An alias travels as the name of the first eCommand member with its value.
        Assert.Equal("eEasyLinkCommand", p.Field("Command"));
        Assert.Equal("1", p.Field("Result"));
        Assert.Equal("first", p.Field("Name"));
        p.MoveNext();
        Assert.Equal("", p.Field("Name", "missing"));
        Assert.Equal("x", p.Field("Extra"));
        Assert.Equal("", p.Field("Command"));
        p.MoveNext();
        Assert.Equal("third", p.Field("Name"));
        Assert.Equal("", p.Field("Extra", "missing"));
        p.MoveNext();
        Assert.True(p.IsEOF());
    }

    [Fact]
    public void SettingServerCommandAgainUpdatesTheCommandField()
    {
        var req = new VigilRequest { ServerCommand = VigilRequest.Command.eCheckServer };
        req.AddParam("A", "1");
        req.ServerCommand = VigilRequest.Command.eCompressedRequest;

        var p = new VigilParser { Data = req.Data };
        p.DataEnd();

        Assert.Equal("eCompressedRequest", p.Field("Command"));
        Assert.Equal("1", p.Field("A"));
        p.MoveNext();
        Assert.True(p.IsEOF());
    }
}
