using ATLPARSERLib;
using ATLREQUESTLib;
using Vigil.PInvoke.Helpers;
using ZentaDex.Net;

namespace ZentaDex.Lib.Tests;

/// <summary>The data port's wire format between the server's native Request/Parser and the client's 002 classes.</summary>
public class WireTests
{
    /// <summary>A server answer: two rows of Name and the embedded answer of another command.</summary>
    static Request Answer(bool encrypt)
    {
        using var embedded = new Request { ServerCommand = eCommand.eGetCameraNames };
        embedded.AddParam("Name", "Door");
        var answer = new Request { ServerCommand = eCommand.eCheckServer, EncryptData = encrypt };
        answer.AddParam("Result", "OK");
        answer.AddEmbeddedRequestData(eCommand.eGetCameraNames, embedded.Data());
        answer.AddParam("Name", "cam1");
        answer.AddParam("Name", "cam2");
        return answer;
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task CompressedAnswerReachesTheClient(bool encrypt)
    {
        using var answer = Answer(encrypt);

        var p = await VigilSocket.ReceiveParserAsync(new MemoryStream(answer.CompressedDataEx(1)));

        Assert.Equal(encrypt, p!.WasEncrypted);
        Assert.Equal("eCheckServer", p.Field("Command"));
        Assert.Equal("OK", p.Field("Result"));
        Assert.Equal("cam1", p.Field("Name"));
        var embedded = new VigilParser { Data = RequestCompositeEncoder.DecodeRawData(p.Field("CompositeEmbeddedCmdName[eGetCameraNames]")) };
        embedded.DataEnd();
        Assert.Equal("Door", embedded.Field("Name"));
        p.MoveNext();
        Assert.Equal("cam2", p.Field("Name"));
        Assert.Equal("", p.Field("Result"));
        p.MoveNext();
        Assert.True(p.IsEOF());
    }

    [Fact]
    public void ClientRequestReachesTheServerParser()
    {
        var request = new VigilRequest { ServerCommand = VigilRequest.Command.eCheckServer };
        request.AddParam("Camera", "1");
        request.AddParam("Camera", "2");

        using var p = new Parser { Data = request.Data };
        p.DataEnd();

        Assert.False(p.WasEncrypted());
        Assert.Equal(2, p.RecordCount);
        Assert.Equal("eCheckServer", p.Field("Command"));
        Assert.Equal("none", p.Field("Missing", "none"));
        p.MoveNext();
        Assert.Equal("2", p.Field("Camera"));
        Assert.Equal("", p.Field("Command"));
        p.MoveNext();
        Assert.True(p.IsEOF());
    }

    [Fact]
    public void EncryptedRequestAndItsEmbeddedCommandReachTheServerParser()
    {
        using var request = Answer(encrypt: true);

        using var p = new Parser { Data = request.Data() };
        p.DataEnd();

        Assert.StartsWith("CSIB640", request.Data());
        Assert.True(p.WasEncrypted());
        using var embedded = p.GetEmbeddedCmdParserObj("eGetCameraNames");
        Assert.Equal("Door", embedded.Field("Name"));
    }

    [Theory]
    [InlineData("eCheckServer", true)]
    [InlineData("eEnd", true)]
    [InlineData("eLoginUserRequest", false)]
    [InlineData("NoSuchCommand", false)]
    [InlineData("", false)]
    public void OnlyACommandsFirstNameRoundTrips(string name, bool roundTrips)
    {
        using var r = new Request();

        Assert.Equal(roundTrips, r.CommandString(r.CommandEnum(name)) == name);
        Assert.Equal("eLogin", r.CommandString(eCommand.eLoginUserRequest));
    }
}
