global using Xunit;
using ZentaDex.Tests;

namespace ZentaDex.Core.Tests;

/// <summary>The one in-process server of this test run, on free ports, with AutoFind on (UDP 4111 must be free).</summary>
public sealed class ServerFixture : IDisposable
{
    public TestServer Server { get; } = new(autoFind: true);

    public void Dispose() => Server.Dispose();
}

/// <summary>Every test that touches the native libraries runs in this collection, after the fixture has set the store.</summary>
[CollectionDefinition("Server")]
public sealed class ServerCollection : ICollectionFixture<ServerFixture>;

static class Answers
{
    /// <summary>The last non-empty value of a field over all rows: single values follow the repeated rows of an answer.</summary>
    public static string Last(this ZentaDex.Net.VigilParser answer, string key)
    {
        string value = "";
        for (answer.MoveFirst(); !answer.IsEOF(); answer.MoveNext())
            if (answer.Field(key) is { Length: > 0 } v)
                value = v;
        return value;
    }
}
