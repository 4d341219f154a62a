// STAND-IN FOR SQL SERVER, which can't be had here.
// A small TDS 7.4 endpoint on 127.0.0.1 that System.Data.SqlClient logs in to without encryption.
// Every statement it receives is rewritten from T-SQL to SQLite and run on one SQLite file per
// catalog (Vigil-DVR, Vigil-POS, Vigil-Audit, Vigil-VA); the tables, views, seed rows and stored
// procedures are the sql/*.sql files beside this program. No answer is canned: all come from SQLite.
//
//   dotnet run --project stubs/sqlserver [-- --port N] [--data DIR]
//   ZENTADEX_SQL_PORT (default 14330), ZENTADEX_SQL_DATA (default $TMPDIR/zentadex/sql)
//   Logins: logins.txt beside the program ("user password" lines).
using System.Net;
using System.Net.Sockets;

namespace SqlServerStandIn;

static class Program
{
    static int Main(string[] args)
    {
        int port = int.TryParse(Environment.GetEnvironmentVariable("ZENTADEX_SQL_PORT"), out int p) ? p : 14330;
        string data = Environment.GetEnvironmentVariable("ZENTADEX_SQL_DATA");
        if (string.IsNullOrEmpty(data))
            data = Path.Combine(Path.GetTempPath(), "zentadex", "sql");
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
            else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else if (int.TryParse(args[i], out int q)) port = q;
        }

        string home = AppContext.BaseDirectory;
        var logins = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (string line in File.ReadAllLines(Path.Combine(home, "logins.txt")))
        {
            string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 2 && !parts[0].StartsWith('#'))
                logins[parts[0]] = parts[1];
        }

        var catalogs = Catalogs.Load(Path.Combine(home, "sql"), data);
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}, data in {data}");
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => new TdsSession(client, catalogs, logins).Run()) { IsBackground = true }.Start();
        }
    }
}
