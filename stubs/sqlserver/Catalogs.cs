using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

/// <summary>One catalog: its SQLite file, its procedures and the result types of computed columns.</summary>
sealed class Catalog
{
    public string Name;
    public string Alias;  // the ATTACH name other catalogs use for it, e.g. vigil_dvr
    public string Path;
    public readonly Dictionary<string, Proc> Procs = new(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<string, string> TypeHints = new(StringComparer.OrdinalIgnoreCase);
}

sealed class Proc
{
    public string Name;
    public Catalog Catalog;
    public readonly List<ProcParam> Params = new();
    public readonly List<List<Token>> Body = new();
}

sealed class ProcParam
{
    public string Name;
    public string Type;   // null: taken as given
    public bool HasDefault;
    public object Default;
}

/// <summary>
/// Reads sql/&lt;catalog&gt;.sql. Layout of a file: schema statements (run at every start, so they
/// are CREATE ... IF NOT EXISTS); "-- @seed" starts rows run only when the file is first made;
/// "-- @types name TYPE, ..." gives the result type of computed columns with that name;
/// "CREATE PROCEDURE name @p TYPE [= default], ... / AS / statements / GO" defines a procedure whose
/// statements are SQLite SQL with @parameters, plus IF (cond) statement, SET @v = expr, RETURN, EXEC.
/// </summary>
static class Catalogs
{
    public static Dictionary<string, Catalog> Load(string sqlDir, string dataDir)
    {
        Directory.CreateDirectory(dataDir);
        var catalogs = new Dictionary<string, Catalog>(StringComparer.OrdinalIgnoreCase);
        foreach (string file in Directory.GetFiles(sqlDir, "*.sql").OrderBy(f => f))
        {
            string name = System.IO.Path.GetFileNameWithoutExtension(file);
            var c = new Catalog
            {
                Name = name,
                Alias = name.ToLowerInvariant().Replace('-', '_'),
                Path = System.IO.Path.Combine(dataDir, name + ".db"),
            };
            catalogs[name] = c;
            bool isNew = !File.Exists(c.Path);
            Parse(c, File.ReadAllText(file), out string schema, out string seed);
            using var conn = new SqliteConnection("Data Source=" + c.Path);
            conn.Open();
            Functions.Register(conn);
            Exec(conn, "PRAGMA journal_mode=WAL;");
            Exec(conn, schema);
            if (isNew) Exec(conn, seed);
            // Only procedure names go into sys_procedures, a plain table rebuilt at every start;
            // SQL Server's sys.procedures is a catalog view that also carries object ids, schema
            // and dates.
            Exec(conn, "DROP TABLE IF EXISTS sys_procedures; CREATE TABLE sys_procedures (name NVARCHAR(128) COLLATE NOCASE);");
            foreach (string p in c.Procs.Keys)
            {
                using var cmd = conn.CreateCommand();
                cmd.CommandText = "INSERT INTO sys_procedures (name) VALUES ($n)";
                cmd.Parameters.AddWithValue("$n", p);
                cmd.ExecuteNonQuery();
            }
        }
        return catalogs;
    }

    static void Exec(SqliteConnection conn, string sql)
    {
        if (string.IsNullOrWhiteSpace(sql)) return;
        using var cmd = conn.CreateCommand();
        cmd.CommandText = sql;
        cmd.ExecuteNonQuery();
    }

    static void Parse(Catalog c, string text, out string schema, out string seed)
    {
        var schemaText = new System.Text.StringBuilder();
        var seedText = new System.Text.StringBuilder();
        var target = schemaText;
        string[] lines = text.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i].TrimEnd('\r');
            string t = line.Trim();
            if (t.StartsWith("-- @seed", StringComparison.OrdinalIgnoreCase)) { target = seedText; continue; }
            if (t.StartsWith("-- @types", StringComparison.OrdinalIgnoreCase))
            {
                foreach (Match m in Regex.Matches(t[9..], @"(\w+)\s+(\w+(\([^)]*\))?)"))
                    c.TypeHints[m.Groups[1].Value] = m.Groups[2].Value;
                continue;
            }
            if (t.StartsWith("CREATE PROCEDURE ", StringComparison.OrdinalIgnoreCase))
            {
                var header = new System.Text.StringBuilder(t[17..]);
                while (!lines[++i].Trim().Equals("AS", StringComparison.OrdinalIgnoreCase))
                    header.Append(' ').Append(lines[i].Trim());
                var body = new System.Text.StringBuilder();
                while (!lines[++i].Trim().Equals("GO", StringComparison.OrdinalIgnoreCase))
                    body.Append(lines[i].TrimEnd('\r')).Append('\n');
                ParseHeader(c, header.ToString(), body.ToString());
                continue;
            }
            target.Append(line).Append('\n');
        }
        schema = schemaText.ToString();
        seed = seedText.ToString();
    }

    static void ParseHeader(Catalog c, string header, string body)
    {
        var m = Regex.Match(header.Trim(), @"^(\S+)\s*(.*)$", RegexOptions.Singleline);
        var proc = new Proc { Name = m.Groups[1].Value, Catalog = c };
        var tokens = Sql.Tokenize(m.Groups[2].Value).Where(x => x.Kind != TK.Ws && x.Kind != TK.Comment).ToList();
        foreach (var part in Sql.SplitTop(tokens, ","))
        {
            if (part.Count == 0) continue;
            var p = new ProcParam { Name = part[0].Text };
            int eq = part.FindIndex(x => x.Kind == TK.Op && x.Text == "=");
            var typeTokens = eq < 0 ? part.Skip(1) : part.Skip(1).Take(eq - 1);
            p.Type = typeTokens.Any() ? typeTokens.First().Text.ToUpperInvariant() : null;
            if (eq >= 0)
            {
                p.HasDefault = true;
                p.Default = Sql.Literal(part.Skip(eq + 1).ToList());
            }
            proc.Params.Add(p);
        }
        var bodyTokens = Sql.Tokenize(body);
        foreach (var stmt in Sql.SplitTop(bodyTokens, ";"))
            if (stmt.Any(x => x.Kind != TK.Ws && x.Kind != TK.Comment)) proc.Body.Add(stmt);
        c.Procs[proc.Name] = proc;
    }
}
