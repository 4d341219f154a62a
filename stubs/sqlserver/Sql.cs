/*
 * Turns T-SQL into SQLite text token by token: Tokenize splits the text, Significant drops
 * whitespace and comments, and Rewrite maps names, TOP, hints, casts and some functions into
 * SQLite forms.
 */
using System.Globalization;
using System.Text;

namespace SqlServerStandIn;

enum TK { Ws, Comment, Str, Ident, QIdent, Num, Var, Op }

sealed class Token
{
    public TK Kind;
    public string Text;   // Str: the unquoted content; QIdent: the name without brackets
    public Token(TK kind, string text) { Kind = kind; Text = text; }
    public bool Is(string word) => (Kind == TK.Ident || Kind == TK.Op) && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
    public bool IsName => Kind == TK.Ident || Kind == TK.QIdent;
}

/// <summary>T-SQL tokens and the rewrite of the T-SQL forms the server code sends into SQLite.</summary>
static class Sql
{
    public static List<Token> Tokenize(string s)
    {
        var list = new List<Token>();
        int i = 0;
        while (i < s.Length)
        {
            char c = s[i];
            int start = i;
            if (char.IsWhiteSpace(c))
            {
                while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
                list.Add(new Token(TK.Ws, " "));
            }
            else if (c == '-' && i + 1 < s.Length && s[i + 1] == '-')
            {
                while (i < s.Length && s[i] != '\n') i++;
                list.Add(new Token(TK.Comment, ""));
            }
            else if (c == '/' && i + 1 < s.Length && s[i + 1] == '*')
            {
                int end = s.IndexOf("*/", i + 2, StringComparison.Ordinal);
                i = end < 0 ? s.Length : end + 2;
                list.Add(new Token(TK.Comment, ""));
            }
            else if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < s.Length && s[i + 1] == '\''))
            {
                // The N prefix is dropped, so N'...' and '...' become the same string token,
                // unlike SQL Server, which types them as nvarchar and varchar.
                if (c != '\'') i++;
                list.Add(new Token(TK.Str, Quoted(s, ref i, '\'', '\'')));
            }
            else if (c == '[') list.Add(new Token(TK.QIdent, Quoted(s, ref i, '[', ']')));
            else if (c == '"') list.Add(new Token(TK.QIdent, Quoted(s, ref i, '"', '"')));
            else if (c == '@')
            {
                i++;
                while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '@' || s[i] == '#' || s[i] == '$')) i++;
                list.Add(new Token(TK.Var, s[start..i]));
            }
            else if (char.IsDigit(c) || (c == '.' && i + 1 < s.Length && char.IsDigit(s[i + 1])))
            {
                if (c == '0' && i + 1 < s.Length && (s[i + 1] == 'x' || s[i + 1] == 'X'))
                {
                    i += 2;
                    while (i < s.Length && Uri.IsHexDigit(s[i])) i++;
                }
                else
                {
                    while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if (i < s.Length && (s[i] == 'e' || s[i] == 'E') && i + 1 < s.Length && (char.IsDigit(s[i + 1]) || s[i + 1] == '-' || s[i + 1] == '+'))
                    {
                        i += 2;
                        while (i < s.Length && char.IsDigit(s[i])) i++;
                    }
                }
                list.Add(new Token(TK.Num, s[start..i]));
            }
            else if (char.IsLetter(c) || c == '_' || c == '#')
            {
                while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '$' || s[i] == '#')) i++;
                list.Add(new Token(TK.Ident, s[start..i]));
            }
            else
            {
                string two = i + 1 < s.Length ? s.Substring(i, 2) : "";
                if (two is "<=" or ">=" or "<>" or "!=" or "!<" or "!>" or "||" or "==") i += 2; else i++;
                list.Add(new Token(TK.Op, s[start..i]));
            }
        }
        return list;
    }

    static string Quoted(string s, ref int i, char open, char close)
    {
        var sb = new StringBuilder();
        i++; // opening quote
        while (i < s.Length)
        {
            if (s[i] == close)
            {
                if (i + 1 < s.Length && s[i + 1] == close) { sb.Append(close); i += 2; continue; }
                i++;
                return sb.ToString();
            }
            sb.Append(s[i++]);
        }
        throw new SqlFailure(105, 15, $"Unclosed quotation mark after the character string '{sb}'.");
    }

    public static List<Token> Significant(IEnumerable<Token> tokens) => tokens.Where(t => t.Kind != TK.Ws && t.Kind != TK.Comment).ToList();

    /// <summary>Splits at the separator outside parentheses.</summary>
    public static List<List<Token>> SplitTop(List<Token> tokens, string sep)
    {
        var parts = new List<List<Token>> { new() };
        int depth = 0;
        foreach (var t in tokens)
        {
            if (t.Kind == TK.Op && t.Text == "(") depth++;
            else if (t.Kind == TK.Op && t.Text == ")") depth--;
            else if (depth == 0 && t.Kind == TK.Op && t.Text == sep) { parts.Add(new()); continue; }
            parts[^1].Add(t);
        }
        return parts;
    }

    public static int MatchParen(List<Token> t, int open)
    {
        int depth = 0;
        for (int i = open; i < t.Count; i++)
        {
            if (t[i].Kind != TK.Op) continue;
            if (t[i].Text == "(") depth++;
            else if (t[i].Text == ")" && --depth == 0) return i;
        }
        throw new SqlFailure(102, 15, "Incorrect syntax near '('.");
    }

    /// <summary>The value of a literal (string, number, NULL, signed number); other forms give null with ok false.</summary>
    public static object Literal(List<Token> t) => TryLiteral(Significant(t), out object v) ? v : null;

    public static bool TryLiteral(List<Token> t, out object value)
    {
        value = null;
        if (t.Count == 1 && t[0].Kind == TK.Str) { value = t[0].Text; return true; }
        if (t.Count == 1 && t[0].Is("NULL")) return true;
        bool neg = t.Count == 2 && t[0].Kind == TK.Op && t[0].Text == "-";
        var n = t.Count == 1 ? t[0] : neg ? t[1] : null;
        if (n == null || n.Kind != TK.Num) return false;
        if (n.Text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) { value = Convert.FromHexString(n.Text.Length % 2 == 0 ? n.Text[2..] : "0" + n.Text[2..]); return true; }
        // A literal with a decimal point and no exponent becomes a double here, while SQL Server
        // types it as decimal.
        if (long.TryParse(n.Text, NumberStyles.None, CultureInfo.InvariantCulture, out long l)) value = neg ? -l : l;
        else value = (neg ? -1 : 1) * double.Parse(n.Text, CultureInfo.InvariantCulture);
        return true;
    }

    /// <summary>
    /// These hints are removed in Rewrite and have no locking effect here, unlike SQL Server, which
    /// applies them.
    /// </summary>
    static readonly HashSet<string> TableHints = new(StringComparer.OrdinalIgnoreCase) { "NOLOCK", "READUNCOMMITTED", "ROWLOCK", "UPDLOCK", "HOLDLOCK", "READPAST", "TABLOCK", "PAGLOCK", "NOWAIT" };
    static readonly HashSet<string> QuotedFirstArg = new(StringComparer.OrdinalIgnoreCase) { "DATEADD", "DATEDIFF", "DATEPART", "DATENAME", "CONVERT" };
    static readonly HashSet<string> CastToConvert = new(StringComparer.OrdinalIgnoreCase) { "DATETIME", "DATETIME2", "SMALLDATETIME", "DATE", "VARBINARY", "BINARY" };
    static readonly Dictionary<string, string> Renames = new(StringComparer.OrdinalIgnoreCase)
    {
        ["ISNULL"] = "IFNULL", ["SCOPE_IDENTITY"] = "last_insert_rowid", ["LEFT"] = "tsql_left", ["RIGHT"] = "tsql_right",
    };

    /// <summary>Rewrites significant T-SQL tokens of one statement into SQLite text.</summary>
    public static string Rewrite(List<Token> src, Catalog current, Dictionary<string, Catalog> catalogs)
    {
        var t = new List<Token>(src);
        for (int i = 0; i < t.Count; i++)
        {
            Token k = t[i];
            // catalog.schema.object, schema.object, sys.object
            if (k.IsName && i + 1 < t.Count && t[i + 1].Kind == TK.Op && t[i + 1].Text == "." && (i == 0 || !(t[i - 1].Kind == TK.Op && t[i - 1].Text == ".")))
            {
                var parts = new List<string> { k.Text };
                int j = i + 1;
                while (j < t.Count && t[j].Kind == TK.Op && t[j].Text == ".")
                {
                    if (j + 1 < t.Count && t[j + 1].IsName) { parts.Add(t[j + 1].Text); j += 2; }
                    else if (j + 1 < t.Count && t[j + 1].Kind == TK.Op && t[j + 1].Text == ".") { parts.Add(""); j++; }
                    else break;
                }
                List<Token> repl = null;
                if (parts.Count >= 3 && catalogs.TryGetValue(parts[0], out Catalog cat))
                {
                    repl = cat == current ? new() { new Token(TK.QIdent, parts[2]) }
                        : new() { new Token(TK.Ident, cat.Alias), new Token(TK.Op, "."), new Token(TK.QIdent, parts[2]) };
                    for (int p = 3; p < parts.Count; p++) { repl.Add(new Token(TK.Op, ".")); repl.Add(new Token(TK.QIdent, parts[p])); }
                }
                else if (parts.Count >= 2 && parts[0].Equals("dbo", StringComparison.OrdinalIgnoreCase))
                    repl = new() { new Token(TK.QIdent, parts[1]) };
                else if (parts.Count == 2 && parts[0].Equals("sys", StringComparison.OrdinalIgnoreCase))
                    repl = new() { new Token(TK.QIdent, "sys_" + parts[1]) };
                if (repl != null)
                {
                    t.RemoveRange(i, j - i);
                    t.InsertRange(i, repl);
                    i += repl.Count - 1;
                    continue;
                }
            }
            if (k.Kind == TK.Ident && k.Is("TOP") && i > 0 && (t[i - 1].Is("SELECT") || t[i - 1].Is("DISTINCT") || t[i - 1].Is("ALL")))
            {
                int len = 0;
                string n = null;
                // Only TOP n and TOP (x) are recognised; with TOP 10 PERCENT or WITH TIES, the
                // extra words stay in the SQLite text, where SQL Server would apply them.
                if (i + 1 < t.Count && t[i + 1].Kind == TK.Num) { n = t[i + 1].Text; len = 2; }
                else if (i + 3 < t.Count && t[i + 1].Text == "(" && t[i + 3].Text == ")") { n = t[i + 2].Kind == TK.Var ? t[i + 2].Text : t[i + 2].Text; len = 4; }
                if (n != null)
                {
                    t.RemoveRange(i, len);
                    int depth = 0, at = t.Count;
                    for (int j = i; j < t.Count; j++)
                    {
                        if (t[j].Kind != TK.Op) continue;
                        if (t[j].Text == "(") depth++;
                        else if (t[j].Text == ")" && --depth < 0) { at = j; break; }
                    }
                    t.InsertRange(at, new[] { new Token(TK.Ident, "LIMIT"), new Token(n.StartsWith('@') ? TK.Var : TK.Num, n) });
                    i--;
                    continue;
                }
            }
            if (k.Kind == TK.Op && k.Text == "(" && i + 2 < t.Count && TableHints.Contains(t[i + 1].Text) && t[i + 1].Kind == TK.Ident)
            {
                int close = MatchParen(t, i);
                int from = i > 0 && t[i - 1].Is("WITH") ? i - 1 : i;
                t.RemoveRange(from, close - from + 1);
                i = from - 1;
                continue;
            }
            if (k.Kind == TK.Ident && i + 1 < t.Count && t[i + 1].Text == "(")
            {
                if (Renames.TryGetValue(k.Text, out string to)) t[i] = new Token(TK.Ident, to);
                else if (QuotedFirstArg.Contains(k.Text) && i + 2 < t.Count && t[i + 2].Kind == TK.Ident)
                {
                    string type = t[i + 2].Text;
                    int end = i + 3;
                    if (end < t.Count && t[end].Text == "(")
                    {
                        int close = MatchParen(t, end);
                        type += "(" + string.Concat(t.Skip(end + 1).Take(close - end - 1).Select(x => x.Text)) + ")";
                        end = close + 1;
                    }
                    t.RemoveRange(i + 2, end - (i + 2));
                    t.Insert(i + 2, new Token(TK.Str, type));
                }
                else if (k.Is("CAST"))
                {
                    int close = MatchParen(t, i + 1);
                    int depth = 0, asAt = -1;
                    for (int j = i + 2; j < close; j++)
                    {
                        if (t[j].Text == "(" && t[j].Kind == TK.Op) depth++;
                        else if (t[j].Text == ")" && t[j].Kind == TK.Op) depth--;
                        else if (depth == 0 && t[j].Is("AS")) asAt = j;
                    }
                    if (asAt > 0 && CastToConvert.Contains(t[asAt + 1].Text))
                    {
                        var expr = t.Skip(i + 2).Take(asAt - i - 2).ToList();
                        var repl = new List<Token> { new(TK.Ident, "convert"), new(TK.Op, "("), new(TK.Str, t[asAt + 1].Text), new(TK.Op, ",") };
                        repl.AddRange(expr);
                        repl.Add(new Token(TK.Op, ")"));
                        t.RemoveRange(i, close - i + 1);
                        t.InsertRange(i, repl);
                    }
                }
            }
            // The + becomes concatenation only next to a string literal, so two string columns
            // joined with + stay an addition, unlike SQL Server, which concatenates any string
            // operands.
            if (k.Kind == TK.Op && k.Text == "+" && ((i > 0 && t[i - 1].Kind == TK.Str) || (i + 1 < t.Count && t[i + 1].Kind == TK.Str)))
                t[i] = new Token(TK.Op, "||");
            if (k.Kind == TK.Var && k.Text.Equals("@@IDENTITY", StringComparison.OrdinalIgnoreCase)) t[i] = new Token(TK.Ident, "last_insert_rowid()");
            // SQLite's changes() counts only rows changed by the last insert, update or delete,
            // while @@ROWCOUNT in SQL Server also counts rows returned by a SELECT.
            if (k.Kind == TK.Var && k.Text.Equals("@@ROWCOUNT", StringComparison.OrdinalIgnoreCase)) t[i] = new Token(TK.Ident, "changes()");
            if (k.Kind == TK.Ident && (k.Is("TRAN")) && i > 0 && (t[i - 1].Is("BEGIN") || t[i - 1].Is("COMMIT") || t[i - 1].Is("ROLLBACK"))) t[i] = new Token(TK.Ident, "TRANSACTION");
        }
        var sb = new StringBuilder();
        foreach (var k in t)
        {
            if (sb.Length > 0) sb.Append(' ');
            switch (k.Kind)
            {
                case TK.Str: sb.Append('\'').Append(k.Text.Replace("'", "''")).Append('\''); break;
                case TK.QIdent: sb.Append('"').Append(k.Text.Replace("\"", "\"\"")).Append('"'); break;
                case TK.Num when k.Text.StartsWith("0x", StringComparison.OrdinalIgnoreCase):
                    sb.Append("X'").Append(k.Text.Length % 2 == 0 ? k.Text[2..] : "0" + k.Text[2..]).Append('\''); break;
                default: sb.Append(k.Text); break;
            }
        }
        return sb.ToString();
    }
}
