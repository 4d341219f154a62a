/*
 * Runs one login's T-SQL batches and procedure calls. IF, SET, DECLARE, RETURN, USE and EXEC are
 * handled here, and every other statement is rewritten to SQLite and run on that catalog's SQLite
 * file, with the other catalogs attached, rather than by a SQL Server engine.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace SqlServerStandIn;

enum SqlType { Int, BigInt, SmallInt, TinyInt, Bit, Float, Decimal, DateTime, NVarChar, VarBinary }

sealed class Column { public string Name; public SqlType Type; public byte Scale; public bool Max; }
sealed class ResultSet { public List<Column> Columns = new(); public List<object[]> Rows = new(); public bool InProc; }
sealed class RowCount { public long Count; public ushort Cmd; public bool InProc; }

sealed class SqlFailure : Exception
{
    public int Number; public byte Class; public string Proc;
    public SqlFailure(int number, byte cls, string message, string proc = null) : base(message) { Number = number; Class = cls; Proc = proc; }
}

/// <summary>The state of one login: its current catalog and a SQLite connection per catalog.</summary>
sealed class SqlSession : IDisposable
{
    readonly Dictionary<string, Catalog> catalogs;
    readonly Catalog loginCatalog;
    readonly Dictionary<Catalog, SqliteConnection> conns = new();
    Catalog current;

    public SqlSession(Dictionary<string, Catalog> catalogs, Catalog catalog)
    {
        this.catalogs = catalogs;
        loginCatalog = current = catalog;
    }

    public void Reset() => current = loginCatalog;

    public void Dispose()
    {
        foreach (var c in conns.Values) c.Dispose();
    }

    SqliteConnection Conn(Catalog cat)
    {
        if (conns.TryGetValue(cat, out var conn)) return conn;
        conn = new SqliteConnection("Data Source=" + cat.Path);
        conn.Open();
        Functions.Register(conn);
        using (var cmd = conn.CreateCommand())
        {
            var sb = new StringBuilder("PRAGMA busy_timeout=30000;");
            foreach (var other in catalogs.Values.Where(o => o != cat))
                sb.Append($"ATTACH DATABASE '{other.Path.Replace("'", "''")}' AS {other.Alias};");
            cmd.CommandText = sb.ToString();
            cmd.ExecuteNonQuery();
        }
        return conns[cat] = conn;
    }

    // ---- entry points -------------------------------------------------------------------------

    public void ExecuteBatch(string sql, Dictionary<string, object> vars, List<object> output, bool inRpc = false)
    {
        try
        {
            var stmts = Sql.SplitTop(Sql.Tokenize(sql), ";").Select(Sql.Significant).ToList();
            // Any failure stops the remaining statements of the batch, whereas SQL Server carries
            // on after statement-level errors such as a duplicate key unless XACT_ABORT is on.
            RunStatements(stmts, vars, current, output, inRpc);
        }
        catch (Exception e)
        {
            var f = e as SqlFailure ?? new SqlFailure(50000, 16, e.Message);
            Console.Error.WriteLine($"error {f.Number} ({f.Message}) in: {sql}");
            output.Add(f);
        }
    }

    public int ExecuteRpcProc(string name, List<RpcArg> args, List<object> output)
    {
        try
        {
            var callArgs = args.Select(a => new Arg { Name = a.Name.Length > 0 ? a.Name : null, Value = a.Value, Output = a.Output }).ToList();
            var nameTokens = Sql.Significant(Sql.Tokenize(name));
            var proc = FindProc(nameTokens, out _);
            int status = RunProc(proc, callArgs, output);
            for (int i = 0; i < args.Count; i++) args[i].Value = callArgs[i].Value;
            return status;
        }
        catch (Exception e)
        {
            var f = e as SqlFailure ?? new SqlFailure(50000, 16, e.Message);
            Console.Error.WriteLine($"error {f.Number} ({f.Message}) in procedure call: {name}");
            output.Add(f);
        }
        return 0;
    }

    // ---- statements ----------------------------------------------------------------------------

    sealed class Arg { public string Name; public object Value; public bool Output; public bool IsDefault; public string Var; }

    int? RunStatements(List<List<Token>> stmts, Dictionary<string, object> vars, Catalog cat, List<object> output, bool inProc)
    {
        foreach (var stmt in stmts)
        {
            int? ret = RunStatement(stmt, vars, cat, output, inProc);
            if (ret.HasValue) return ret;
        }
        return null;
    }

    int? RunStatement(List<Token> t, Dictionary<string, object> vars, Catalog cat, List<object> output, bool inProc)
    {
        if (t.Count == 0) return null;
        string k = t[0].Kind == TK.Ident ? t[0].Text.ToUpperInvariant() : "";
        switch (k)
        {
            case "IF":
            {
                int open = t.FindIndex(x => x.Kind == TK.Op && x.Text == "(");
                if (open < 0) throw new SqlFailure(102, 15, "Incorrect syntax near 'IF'.");
                int close = Sql.MatchParen(t, open);
                // The condition is any value Truthy accepts (not null, not 0, not "" or "0"), and
                // the branch is only the rest of this one statement, with no ELSE or BEGIN...END
                // handling; T-SQL allows both and needs no parentheses.
                if (Truthy(Eval(t.GetRange(1, close), vars, cat)))
                    return RunStatement(t.Skip(close + 1).ToList(), vars, cat, output, inProc);
                return null;
            }
            case "RETURN":
                return t.Count == 1 ? 0 : (int)System.Convert.ToInt64(Eval(t.Skip(1).ToList(), vars, cat) ?? 0L);
            case "SET":
                // SET @v = expr stores the value without converting it to the type DECLARE gave,
                // while SQL Server converts it. Any other SET, such as NOCOUNT ON, is ignored, so
                // row counts are still produced.
                if (t.Count > 2 && t[1].Kind == TK.Var && t[2].Text == "=")
                    vars[t[1].Text] = Eval(t.Skip(3).ToList(), vars, cat);
                else if (t.Count > 3)
                    return RunStatement(t.Skip(3).ToList(), vars, cat, output, inProc); // SET NOCOUNT ON <statement>
                return null;
            case "DECLARE":
                foreach (var part in Sql.SplitTop(t.Skip(1).ToList(), ","))
                {
                    int eq = part.FindIndex(x => x.Kind == TK.Op && x.Text == "=");
                    vars[part[0].Text] = eq < 0 ? null : ConvertParam(Eval(part.Skip(eq + 1).ToList(), vars, cat), part[1].Text.ToUpperInvariant());
                }
                return null;
            // PRINT produces no message here, while SQL Server returns its text to the client as
            // an informational message.
            case "PRINT":
                return null;
            case "USE":
                current = catalogs.TryGetValue(t[1].Text, out var c) ? c : throw new SqlFailure(911, 16, $"Database '{t[1].Text}' does not exist. Make sure that the name is entered correctly.");
                return null;
            case "EXEC":
            case "EXECUTE":
                ExecCall(t.Skip(1).ToList(), vars, cat, output);
                return null;
        }
        ushort cmd = k switch { "INSERT" => 0xC3, "DELETE" => 0xC4, "UPDATE" => 0xC5, _ => 0 };
        RunSql(cat, Sql.Rewrite(t, cat, catalogs), vars, output, inProc, cmd);
        return null;
    }

    Proc FindProc(List<Token> t, out int used)
    {
        var parts = new List<string>();
        used = 0;
        // With one or two parts only the last part is used, in the session's current catalog. With
        // three or more, the first part names the catalog and any schema part is ignored, whereas
        // SQL Server resolves the schema.
        if (t.Count == 0 || !t[0].IsName) throw new SqlFailure(102, 15, "Incorrect syntax near 'EXEC'.");
        parts.Add(t[used++].Text);
        while (used < t.Count && t[used].Kind == TK.Op && t[used].Text == ".")
        {
            used++;
            if (used < t.Count && t[used].Kind == TK.Op && t[used].Text == ".") { parts.Add(""); continue; }
            if (used < t.Count && t[used].IsName) parts.Add(t[used++].Text); else break;
        }
        if (parts.Count == 0) throw new SqlFailure(102, 15, "Incorrect syntax near 'EXEC'.");
        Catalog cat = current;
        if (parts.Count >= 3 && !catalogs.TryGetValue(parts[0], out cat))
            throw new SqlFailure(2812, 16, $"Could not find stored procedure '{string.Join(".", parts)}'.");
        string name = parts[^1];
        if (!cat.Procs.TryGetValue(name, out Proc proc))
            throw new SqlFailure(2812, 16, $"Could not find stored procedure '{name}'.");
        return proc;
    }

    void ExecCall(List<Token> t, Dictionary<string, object> vars, Catalog cat, List<object> output)
    {
        var proc = FindProc(t, out int used);
        var args = new List<Arg>();
        var rest = t.Skip(used).ToList();
        if (rest.Count > 0)
        {
            foreach (var raw in Sql.SplitTop(rest, ","))
            {
                var part = raw;
                var a = new Arg();
                if (part.Count > 2 && part[0].Kind == TK.Var && part[1].Text == "=") { a.Name = part[0].Text; part = part.Skip(2).ToList(); }
                if (part.Count > 1 && (part[^1].Is("OUTPUT") || part[^1].Is("OUT"))) { a.Output = true; part = part.Take(part.Count - 1).ToList(); }
                if (part.Count == 1 && part[0].Is("DEFAULT")) a.IsDefault = true;
                else if (part.Count == 1 && part[0].Kind == TK.Var)
                {
                    a.Var = part[0].Text;
                    if (!vars.TryGetValue(a.Var, out a.Value)) throw new SqlFailure(137, 15, $"Must declare the scalar variable \"{a.Var}\".");
                }
                else if (part.Count == 1 && part[0].Kind == TK.Ident && !part[0].Is("NULL")) a.Value = part[0].Text;
                else if (!Sql.TryLiteral(part, out a.Value)) a.Value = Eval(part, vars, cat);
                args.Add(a);
            }
        }
        RunProc(proc, args, output);
        foreach (var a in args)
            if (a.Output && a.Var != null) vars[a.Var] = a.Value;
    }

    int RunProc(Proc proc, List<Arg> args, List<object> output)
    {
        var pvars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        var given = new Dictionary<string, Arg>(StringComparer.OrdinalIgnoreCase);
        int position = 0;
        foreach (var a in args)
        {
            if (a.Name == null)
            {
                if (position >= proc.Params.Count) throw new SqlFailure(8144, 16, $"Procedure or function {proc.Name} has too many arguments specified.", proc.Name);
                given[proc.Params[position++].Name] = a;
            }
            else if (proc.Params.Any(p => p.Name.Equals(a.Name, StringComparison.OrdinalIgnoreCase))) given[a.Name] = a;
            else throw new SqlFailure(8145, 16, $"{a.Name} is not a parameter for procedure {proc.Name}.", proc.Name);
        }
        foreach (var p in proc.Params)
        {
            if (given.TryGetValue(p.Name, out Arg a) && !a.IsDefault) pvars[p.Name] = ConvertParam(a.Value, p.Type);
            else if (p.HasDefault) pvars[p.Name] = ConvertParam(p.Default, p.Type);
            else throw new SqlFailure(201, 16, $"Procedure or function '{proc.Name}' expects parameter '{p.Name}', which was not supplied.", proc.Name);
        }
        int status = RunStatements(proc.Body.Select(Sql.Significant).ToList(), pvars, proc.Catalog, output, true) ?? 0;
        // Any argument marked OUTPUT gets the parameter's final value, because parameters carry no
        // OUTPUT mark here; SQL Server rejects OUTPUT for a parameter that is not declared OUTPUT.
        foreach (var kv in given)
            if (kv.Value.Output) kv.Value.Value = pvars[kv.Key];
        return status;
    }

    static bool Truthy(object v) => v switch { null => false, long l => l != 0, double d => d != 0, string s => s.Length > 0 && s != "0", _ => true };

    object Eval(List<Token> expr, Dictionary<string, object> vars, Catalog cat)
    {
        if (Sql.TryLiteral(expr, out object lit)) return lit;
        if (expr.Count == 1 && expr[0].Kind == TK.Var && vars.TryGetValue(expr[0].Text, out object v)) return v;
        var rows = Query(cat, "SELECT " + Sql.Rewrite(expr, cat, catalogs), vars, out _, out _);
        return rows.Count > 0 ? rows[0][0] : null;
    }

    // ---- SQLite ----------------------------------------------------------------------------------

    List<object[]> Query(Catalog cat, string sql, Dictionary<string, object> vars, out string[] names, out string[] decls)
    {
        var db = Conn(cat).Handle;
        if (raw.sqlite3_prepare_v2(db, sql, out sqlite3_stmt stmt) != raw.SQLITE_OK)
            throw Failure(raw.sqlite3_errmsg(db).utf8_to_string());
        try
        {
            int pc = raw.sqlite3_bind_parameter_count(stmt);
            for (int i = 1; i <= pc; i++)
            {
                string pname = raw.sqlite3_bind_parameter_name(stmt, i).utf8_to_string();
                if (pname == null || !vars.TryGetValue(pname, out object v))
                    throw new SqlFailure(137, 15, $"Must declare the scalar variable \"{pname}\".");
                switch (ToSqlite(v))
                {
                    case null: raw.sqlite3_bind_null(stmt, i); break;
                    case long l: raw.sqlite3_bind_int64(stmt, i, l); break;
                    case double d: raw.sqlite3_bind_double(stmt, i, d); break;
                    case byte[] b: raw.sqlite3_bind_blob(stmt, i, b); break;
                    case string s: raw.sqlite3_bind_text(stmt, i, s); break;
                }
            }
            int cols = raw.sqlite3_column_count(stmt);
            names = new string[cols];
            decls = new string[cols];
            for (int i = 0; i < cols; i++)
            {
                names[i] = raw.sqlite3_column_name(stmt, i).utf8_to_string();
                decls[i] = raw.sqlite3_column_decltype(stmt, i).utf8_to_string();
            }
            var rows = new List<object[]>();
            int rc;
            while ((rc = raw.sqlite3_step(stmt)) == raw.SQLITE_ROW)
            {
                var row = new object[cols];
                for (int i = 0; i < cols; i++)
                {
                    row[i] = raw.sqlite3_column_type(stmt, i) switch
                    {
                        raw.SQLITE_INTEGER => raw.sqlite3_column_int64(stmt, i),
                        raw.SQLITE_FLOAT => raw.sqlite3_column_double(stmt, i),
                        raw.SQLITE_TEXT => raw.sqlite3_column_text(stmt, i).utf8_to_string(),
                        raw.SQLITE_BLOB => raw.sqlite3_column_blob(stmt, i).ToArray(),
                        _ => null,
                    };
                }
                rows.Add(row);
            }
            if (rc != raw.SQLITE_DONE) throw Failure(raw.sqlite3_errmsg(db).utf8_to_string());
            return rows;
        }
        finally { raw.sqlite3_finalize(stmt); }
    }

    void RunSql(Catalog cat, string sql, Dictionary<string, object> vars, List<object> output, bool inProc, ushort cmd)
    {
        var db = Conn(cat).Handle;
        long before = raw.sqlite3_total_changes(db);
        var rows = Query(cat, sql, vars, out string[] names, out string[] decls);
        if (names.Length == 0)
        {
            output.Add(new RowCount { Count = raw.sqlite3_total_changes(db) - before, Cmd = cmd, InProc = inProc });
            return;
        }
        var rs = new ResultSet { InProc = inProc };
        for (int i = 0; i < names.Length; i++)
        {
            // Column types come from SQLite's declared type, then from a @types hint for that
            // name, then from the values themselves (Infer); SQL Server derives them from the
            // expression. For example, an unhinted computed column returning 5 and 3000000000
            // comes out bigint, but int when only 5 is returned.
            string decl = decls[i] ?? (cat.TypeHints.TryGetValue(names[i], out string hint) ? hint : null);
            rs.Columns.Add(decl != null ? ColumnFor(names[i], decl) : Infer(names[i], rows, i));
        }
        foreach (var row in rows)
        {
            var typed = new object[row.Length];
            for (int i = 0; i < row.Length; i++) typed[i] = Convert(row[i], rs.Columns[i].Type);
            rs.Rows.Add(typed);
        }
        for (int i = 0; i < rs.Columns.Count; i++)
        {
            var col = rs.Columns[i];
            // Max length is decided from this result's values (over 4000 characters or 8000
            // bytes), so the same query can report different column types on different calls; SQL
            // Server takes it from the declared type.
            if (col.Type == SqlType.NVarChar) col.Max = rs.Rows.Any(r => r[i] is string s && s.Length > 4000);
            if (col.Type == SqlType.VarBinary) col.Max = rs.Rows.Any(r => r[i] is byte[] b && b.Length > 8000);
        }
        output.Add(rs);
    }

    static SqlFailure Failure(string message)
    {
        // Only these SQLite messages get SQL Server error numbers. All others are reported as
        // 50000, the number SQL Server uses for errors raised with message text.
        if (message.StartsWith("no such table: ")) return new SqlFailure(208, 16, $"Invalid object name '{message[15..]}'.");
        if (message.StartsWith("no such column: ")) return new SqlFailure(207, 16, $"Invalid column name '{message[16..]}'.");
        if (message.StartsWith("UNIQUE constraint failed")) return new SqlFailure(2627, 14, "Violation of UNIQUE KEY constraint. Cannot insert duplicate key. " + message);
        if (message.Contains("syntax error")) return new SqlFailure(102, 15, "Incorrect syntax: " + message);
        return new SqlFailure(50000, 16, message);
    }

    // ---- types -----------------------------------------------------------------------------------

    static Column ColumnFor(string name, string decl)
    {
        string d = decl.Trim().ToUpperInvariant();
        string baseType = d.Split('(', ' ')[0];
        var col = new Column { Name = name };
        // INTEGER maps to bigint because SQLite integers are 64-bit, while in SQL Server INTEGER
        // means int. DATE also comes out as datetime rather than SQL Server's date type.
        col.Type = baseType switch
        {
            "INT" => SqlType.Int,
            "INTEGER" or "BIGINT" => SqlType.BigInt,
            "SMALLINT" => SqlType.SmallInt,
            "TINYINT" => SqlType.TinyInt,
            "BIT" => SqlType.Bit,
            "FLOAT" or "REAL" or "DOUBLE" => SqlType.Float,
            "DECIMAL" or "NUMERIC" or "MONEY" => SqlType.Decimal,
            "DATETIME" or "DATETIME2" or "SMALLDATETIME" or "DATE" => SqlType.DateTime,
            "VARBINARY" or "BINARY" or "BLOB" or "IMAGE" => SqlType.VarBinary,
            _ => SqlType.NVarChar,
        };
        if (col.Type == SqlType.Decimal)
        {
            var inner = d.Contains('(') ? d[(d.IndexOf('(') + 1)..].TrimEnd(')').Split(',') : Array.Empty<string>();
            col.Scale = (byte)(inner.Length > 1 ? int.Parse(inner[1]) : baseType == "MONEY" ? 4 : 0);
        }
        return col;
    }

    static Column Infer(string name, List<object[]> rows, int i)
    {
        var values = rows.Select(r => r[i]).Where(v => v != null).ToList();
        var col = new Column { Name = name, Type = SqlType.NVarChar };
        if (values.Count == 0) return col;
        if (values.All(v => v is long)) col.Type = values.All(v => (long)v is >= int.MinValue and <= int.MaxValue) ? SqlType.Int : SqlType.BigInt;
        else if (values.All(v => v is long or double)) col.Type = SqlType.Float;
        else if (values.Any(v => v is byte[])) col.Type = SqlType.VarBinary;
        return col;
    }

    /// <summary>The RETURNVALUE column of an output parameter, after the RPC type it came as.</summary>
    public static Column ColumnFor(string name, byte rpcType, object value) => new()
    {
        Name = name,
        Type = rpcType switch
        {
            0x26 or 0x38 => value is long l && (l < int.MinValue || l > int.MaxValue) ? SqlType.BigInt : SqlType.Int,
            0x7F => SqlType.BigInt,
            0x68 or 0x32 => SqlType.Bit,
            0x6D or 0x3E or 0x3B => SqlType.Float,
            0x6A or 0x6C or 0x6E => SqlType.Decimal,
            0x6F or 0x3D or 0x28 or 0x2A => SqlType.DateTime,
            0xA5 or 0xAD or 0x22 => SqlType.VarBinary,
            _ => SqlType.NVarChar,
        },
        Scale = 4,
    };

    /// <summary>
    /// A decimal becomes a double, so values beyond double precision are rounded, unlike SQL
    /// Server's exact decimal.
    /// </summary>
    static object ToSqlite(object v) => v switch
    {
        null or DBNull => null,
        bool b => b ? 1L : 0L,
        int n => (long)n,
        short n => (long)n,
        byte n => (long)n,
        decimal m => (double)m,
        float f => (double)f,
        DateTime dt => Functions.Format(dt),
        _ => v,
    };

    static SqlFailure ConversionError(object v, string type) =>
        new(8114, 16, $"Error converting data type {(v is string ? "nvarchar" : "value")} '{v}' to {type.ToLowerInvariant()}.");

    /// <summary>A value handed to a procedure parameter of the given T-SQL type (as SQL Server converts it).</summary>
    static object ConvertParam(object v, string type)
    {
        v = ToSqlite(v);
        if (v == null || type == null) return v;
        string t = type.Split('(')[0];
        switch (t)
        {
            case "INT": case "BIGINT": case "SMALLINT": case "TINYINT": case "BIT":
                if (v is double d) return (long)d;
                if (v is string s)
                {
                    s = s.Trim();
                    if (s.Length == 0) return 0L;
                    if (t == "BIT" && bool.TryParse(s, out bool b)) return b ? 1L : 0L;
                    if (!long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l)) throw ConversionError(v, t);
                    return t == "BIT" ? (l != 0 ? 1L : 0L) : l;
                }
                return t == "BIT" && v is long lb ? (lb != 0 ? 1L : 0L) : v;
            case "FLOAT": case "REAL": case "DECIMAL": case "NUMERIC": case "MONEY":
                if (v is string fs)
                {
                    if (fs.Trim().Length == 0) return 0.0;
                    return double.TryParse(fs, NumberStyles.Float, CultureInfo.InvariantCulture, out double f) ? f : throw ConversionError(v, t);
                }
                return v is long lf ? (double)lf : v;
            case "DATETIME": case "DATETIME2": case "SMALLDATETIME": case "DATE":
                if (v is string ds && ds.Trim().Length == 0) return Functions.Format(new DateTime(1900, 1, 1));
                if (!Functions.TryParseDate(v, out DateTime dt)) throw new SqlFailure(241, 16, "Conversion failed when converting date and/or time from character string.");
                return t == "DATE" ? dt.ToString("yyyy-MM-dd") : Functions.Format(dt);
            case "NVARCHAR": case "VARCHAR": case "NCHAR": case "CHAR": case "SYSNAME":
                return v switch { string s2 => s2, double d2 => d2.ToString(CultureInfo.InvariantCulture), byte[] b2 => Encoding.Unicode.GetString(b2), _ => v.ToString() };
            case "VARBINARY": case "BINARY":
                return v is string s3 ? Encoding.Unicode.GetBytes(s3) : v;
            default:
                return v;
        }
    }

    /// <summary>A SQLite value as the CLR value of the TDS column type.</summary>
    public static object Convert(object v, SqlType type)
    {
        if (v == null || v is DBNull) return null;
        try
        {
            switch (type)
            {
                case SqlType.Int: return checked((int)ToLong(v));
                case SqlType.BigInt: return ToLong(v);
                case SqlType.SmallInt: return checked((short)ToLong(v));
                case SqlType.TinyInt: return checked((byte)ToLong(v));
                case SqlType.Bit: return v is string bs ? (bs == "1" || bs.Equals("true", StringComparison.OrdinalIgnoreCase)) : ToLong(v) != 0;
                case SqlType.Float: return v is string fs ? double.Parse(fs, CultureInfo.InvariantCulture) : System.Convert.ToDouble(v, CultureInfo.InvariantCulture);
                case SqlType.Decimal: return v is string ms ? decimal.Parse(ms, NumberStyles.Float, CultureInfo.InvariantCulture) : System.Convert.ToDecimal(v, CultureInfo.InvariantCulture);
                case SqlType.DateTime:
                    return Functions.TryParseDate(v, out DateTime dt) ? dt : throw new SqlFailure(241, 16, "Conversion failed when converting date and/or time from character string.");
                case SqlType.VarBinary: return v as byte[] ?? Encoding.Unicode.GetBytes(v.ToString());
                default: return v switch { string s => s, double d => d.ToString(CultureInfo.InvariantCulture), byte[] b => System.Convert.ToHexString(b), _ => System.Convert.ToString(v, CultureInfo.InvariantCulture) };
            }
        }
        catch (SqlFailure) { throw; }
        catch (Exception)
        {
            throw new SqlFailure(245, 16, $"Conversion failed when converting the value '{v}' to data type {type.ToString().ToLowerInvariant()}.");
        }
    }

    static long ToLong(object v) => v switch
    {
        long l => l,
        double d => (long)d,
        string s => long.Parse(s.Trim(), CultureInfo.InvariantCulture),
        _ => System.Convert.ToInt64(v, CultureInfo.InvariantCulture),
    };
}

/// <summary>T-SQL functions the code's statements use, made available to SQLite.</summary>
static class Functions
{
    public static string Format(DateTime dt) => dt.ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture).TrimEnd('0').TrimEnd('.');

    /// <summary>
    /// Only strings count as dates here; SQL Server also converts numbers to datetime, counting
    /// days from its base date.
    /// </summary>
    public static bool TryParseDate(object v, out DateTime dt)
    {
        dt = default;
        return v is string s && DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt);
    }

    static DateTime Date(object v) => TryParseDate(v, out DateTime dt) ? dt : throw new InvalidOperationException("Conversion failed when converting date and/or time from character string.");
    static bool IsNull(object v) => v == null || v is DBNull;

    public static void Register(SqliteConnection c)
    {
        c.CreateFunction("getdate", (object[] a) => (object)Format(DateTime.Now));
        c.CreateFunction("sysdatetime", (object[] a) => (object)Format(DateTime.Now));
        c.CreateFunction("getutcdate", (object[] a) => (object)Format(DateTime.UtcNow));
        c.CreateFunction("newid", (object[] a) => (object)Guid.NewGuid().ToString().ToUpperInvariant());
        c.CreateFunction("len", (object[] a) => IsNull(a[0]) ? null : (object)(long)System.Convert.ToString(a[0], CultureInfo.InvariantCulture).TrimEnd(' ').Length);
        // Case is always ignored, whereas SQL Server's CHARINDEX follows the collation.
        c.CreateFunction("charindex", (object[] a) => IsNull(a[0]) || IsNull(a[1]) ? null : (object)(long)(a[1].ToString().IndexOf(a[0].ToString(), a.Length > 2 ? Math.Max(0, System.Convert.ToInt32(a[2]) - 1) : 0, StringComparison.OrdinalIgnoreCase) + 1));
        // A negative length gives an empty string here, while SQL Server's LEFT and RIGHT fail
        // with an invalid length error.
        c.CreateFunction("tsql_left", (object[] a) => IsNull(a[0]) ? null : (object)new string(a[0].ToString().Take(System.Convert.ToInt32(a[1])).ToArray()));
        c.CreateFunction("tsql_right", (object[] a) => IsNull(a[0]) ? null : (object)new string(a[0].ToString().TakeLast(System.Convert.ToInt32(a[1])).ToArray()));
        c.CreateFunction("md5", (object[] a) => IsNull(a[0]) ? null : (object)MD5.HashData(a[0] as byte[] ?? Encoding.UTF8.GetBytes(a[0].ToString())));
        c.CreateFunction("year", (object[] a) => IsNull(a[0]) ? null : (object)(long)Date(a[0]).Year);
        c.CreateFunction("month", (object[] a) => IsNull(a[0]) ? null : (object)(long)Date(a[0]).Month);
        c.CreateFunction("day", (object[] a) => IsNull(a[0]) ? null : (object)(long)Date(a[0]).Day);
        c.CreateFunction("dateadd", (object[] a) =>
        {
            if (IsNull(a[2])) return null;
            DateTime d = Date(a[2]);
            double n = System.Convert.ToDouble(a[1], CultureInfo.InvariantCulture);
            // Date parts that Part does not know, such as quarter, are treated as day, so
            // DATEADD(quarter, 1, d) adds one day here but three months in SQL Server.
            return Format(Part(a[0]) switch
            {
                "year" => d.AddYears((int)n), "month" => d.AddMonths((int)n), "week" => d.AddDays(7 * n),
                "hour" => d.AddHours(n), "minute" => d.AddMinutes(n), "second" => d.AddSeconds(n), "millisecond" => d.AddMilliseconds(n),
                _ => d.AddDays(n),
            });
        });
        c.CreateFunction("datediff", (object[] a) =>
        {
            if (IsNull(a[1]) || IsNull(a[2])) return null;
            DateTime x = Date(a[1]), y = Date(a[2]);
            // Week divides whole days by 7 instead of counting week boundaries as SQL Server does,
            // so from a Saturday to the next day gives 0 here and 1 there.
            return (object)(Part(a[0]) switch
            {
                "year" => (long)(y.Year - x.Year),
                "month" => (long)((y.Year - x.Year) * 12 + y.Month - x.Month),
                "week" => (long)((y.Date - x.Date).Days / 7),
                "hour" => (long)(Trunc(y, TimeSpan.TicksPerHour) - Trunc(x, TimeSpan.TicksPerHour)) / TimeSpan.TicksPerHour,
                "minute" => (long)(Trunc(y, TimeSpan.TicksPerMinute) - Trunc(x, TimeSpan.TicksPerMinute)) / TimeSpan.TicksPerMinute,
                "second" => (long)(Trunc(y, TimeSpan.TicksPerSecond) - Trunc(x, TimeSpan.TicksPerSecond)) / TimeSpan.TicksPerSecond,
                "millisecond" => (long)(y - x).TotalMilliseconds,
                _ => (long)(y.Date - x.Date).Days,
            });
        });
        c.CreateFunction("datepart", (object[] a) =>
        {
            if (IsNull(a[1])) return null;
            DateTime d = Date(a[1]);
            return (object)(long)(Part(a[0]) switch
            {
                "year" => d.Year, "month" => d.Month, "hour" => d.Hour, "minute" => d.Minute, "second" => d.Second,
                "weekday" => (int)d.DayOfWeek + 1, "dayofyear" => d.DayOfYear, _ => d.Day,
            });
        });
        c.CreateFunction("convert", (object[] a) =>
        {
            if (IsNull(a[1])) return null;
            string t = a[0].ToString().ToLowerInvariant().Split('(')[0].Trim();
            object v = a[1];
            switch (t)
            {
                case "datetime": case "datetime2": case "smalldatetime": return Format(Date(v));
                case "date": return Date(v).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case "int": case "bigint": case "smallint": case "tinyint": return v is string s ? long.Parse(s.Trim(), CultureInfo.InvariantCulture) : System.Convert.ToInt64(v);
                case "bit": return System.Convert.ToDouble(v, CultureInfo.InvariantCulture) != 0 ? 1L : 0L;
                case "float": case "real": case "decimal": case "numeric": case "money": return System.Convert.ToDouble(v, CultureInfo.InvariantCulture);
                case "varbinary": case "binary": return v as byte[] ?? Encoding.Unicode.GetBytes(v.ToString());
                case "varchar": case "nvarchar": case "char": case "nchar":
                {
                    string text = v is byte[] b ? Encoding.Unicode.GetString(b) : System.Convert.ToString(v, CultureInfo.InvariantCulture);
                    // A style not listed here falls back to yyyy-MM-dd HH:mm:ss, whereas SQL
                    // Server has many more styles, for example 0 and 100 give the mon dd yyyy
                    // hh:miAM form.
                    if (a.Length > 2 && v is string ds && TryParseDate(ds, out DateTime dt))
                        text = dt.ToString(System.Convert.ToInt32(a[2]) switch
                        {
                            23 or 126 => "yyyy-MM-dd", 112 => "yyyyMMdd", 101 => "MM/dd/yyyy", 108 => "HH:mm:ss",
                            121 or 21 => "yyyy-MM-dd HH:mm:ss.fff", _ => "yyyy-MM-dd HH:mm:ss",
                        }, CultureInfo.InvariantCulture);
                    // Without a length nothing is cut, whereas SQL Server's CONVERT to varchar
                    // defaults to 30 characters.
                    var size = System.Text.RegularExpressions.Regex.Match(a[0].ToString(), @"\((\d+)\)");
                    return size.Success && text.Length > int.Parse(size.Groups[1].Value) ? text[..int.Parse(size.Groups[1].Value)] : text;
                }
                default: return v;
            }
        });
    }

    static long Trunc(DateTime d, long unit) => d.Ticks / unit * unit;

    static string Part(object p) => p.ToString().ToLowerInvariant() switch
    {
        "yy" or "yyyy" or "year" => "year", "mm" or "m" or "month" => "month", "wk" or "ww" or "week" => "week",
        "hh" or "hour" => "hour", "mi" or "n" or "minute" => "minute", "ss" or "s" or "second" => "second",
        "ms" or "millisecond" => "millisecond", "dw" or "weekday" => "weekday", "dy" or "y" or "dayofyear" => "dayofyear",
        _ => "day",
    };
}
