/*
 * Speaks enough of TDS for one client: Run reads each message of one or more packets, answers
 * prelogin and login, hands SQL batches and RPC calls to SqlSession only once a login has made
 * one, and sends the answer tokens split into packets of the agreed size. TdsReader decodes RPC
 * parameter values; TokenWriter encodes metadata, rows, errors and done tokens.
 */
using System.Buffers.Binary;
using System.Numerics;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn;

/// <summary>One client connection: TDS packets in, SqlSession calls, TDS tokens out.</summary>
sealed class TdsSession
{
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
    readonly TcpClient client;
    readonly NetworkStream net;
    readonly Dictionary<string, Catalog> catalogs;
    readonly Dictionary<string, string> logins;
    SqlSession session;
    int packetSize = 4096;

    public TdsSession(TcpClient client, Dictionary<string, Catalog> catalogs, Dictionary<string, string> logins)
    {
        this.client = client;
        net = client.GetStream();
        this.catalogs = catalogs;
        this.logins = logins;
    }

    public void Run()
    {
        try
        {
            while (ReadMessage(out byte type, out byte status, out byte[] data))
            {
                var w = new TokenWriter();
                switch (type)
                {
                    case 0x12: PreLogin(w); break;
                    case 0x10: Login(data, w); break;
                    case 0x01:
                    case 0x03:
                        if (session == null) return;
                        if ((status & 0x18) != 0) session.Reset();
                        try
                        {
                            if (type == 0x01) Batch(data, w); else Rpc(data, w);
                        }
                        catch (Exception e)
                        {
                            w = new TokenWriter();
                            // Every failure from the session becomes error 50000, state 1, class
                            // 16 with the exception text; SQL Server itself gives each error its
                            // own number, state and class.
                            w.Error(50000, 1, 16, e.Message, "");
                            w.Done(0xFD, 0x0002, 0, 0);
                        }
                        break;
                    case 0x06: w.Done(0xFD, 0x0020, 0, 0); break;
                    default: w.Done(0xFD, 0, 0, 0); break;
                }
                Send(w.ToArray());
            }
        }
        catch (IOException) { }
        catch (SocketException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
        finally { session?.Dispose(); client.Close(); }
    }

    bool ReadMessage(out byte type, out byte status, out byte[] data)
    {
        var ms = new MemoryStream();
        var header = new byte[8];
        type = status = 0;
        bool first = true;
        while (true)
        {
            if (!ReadExact(header, 8)) { data = null; return false; }
            if (first) { type = header[0]; status = header[1]; first = false; }
            int len = BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2));
            var body = new byte[len - 8];
            if (!ReadExact(body, body.Length)) { data = null; return false; }
            ms.Write(body);
            if ((header[1] & 0x01) != 0) break;
        }
        data = ms.ToArray();
        return true;
    }

    bool ReadExact(byte[] buf, int count)
    {
        int got = 0;
        while (got < count)
        {
            int n = net.Read(buf, got, count - got);
            if (n <= 0) return false;
            got += n;
        }
        return true;
    }

    void Send(byte[] payload)
    {
        int max = packetSize - 8, offset = 0;
        byte id = 1;
        do
        {
            int n = Math.Min(max, payload.Length - offset);
            var packet = new byte[n + 8];
            packet[0] = 0x04;
            packet[1] = (byte)(offset + n >= payload.Length ? 0x01 : 0x00);
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)packet.Length);
            packet[6] = id++;
            Array.Copy(payload, offset, packet, 8, n);
            net.Write(packet);
            offset += n;
        } while (offset < payload.Length);
    }

    void PreLogin(TokenWriter w)
    {
        // VERSION, ENCRYPTION (NOT_SUP), INSTOPT, THREADID, MARS, terminator
        byte[][] values = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
        int offset = values.Length * 5 + 1;
        for (int i = 0; i < values.Length; i++)
        {
            w.Byte((byte)i);
            w.U16BE((ushort)offset);
            w.U16BE((ushort)values[i].Length);
            offset += values[i].Length;
        }
        w.Byte(0xFF);
        foreach (var v in values) w.Bytes(v);
    }

    void Login(byte[] d, TokenWriter w)
    {
        string Field(int at)
        {
            int off = BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(at));
            int len = BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(at + 2));
            return Encoding.Unicode.GetString(d, off, len * 2);
        }
        int requested = BinaryPrimitives.ReadInt32LittleEndian(d.AsSpan(8));
        string user = Field(40);
        byte[] pw = d.AsSpan(BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(44)), BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(46)) * 2).ToArray();
        for (int i = 0; i < pw.Length; i++)
        {
            byte b = (byte)(pw[i] ^ 0xA5);
            pw[i] = (byte)((b << 4) | (b >> 4));
        }
        string password = Encoding.Unicode.GetString(pw);
        string database = Field(68);
        // An empty database in the login falls back to this fixed catalog name, where SQL Server
        // opens the login's default database instead.
        if (string.IsNullOrEmpty(database)) database = "Vigil-DVR";

        if (!logins.TryGetValue(user, out string expected) || expected != password)
        {
            w.Error(18456, 1, 14, $"Login failed for user '{user}'.", "");
            w.Done(0xFD, 0x0002, 0, 0);
            return;
        }
        if (!catalogs.TryGetValue(database, out Catalog catalog))
        {
            w.Error(4060, 1, 11, $"Cannot open database \"{database}\" requested by the login. The login failed.", "");
            w.Done(0xFD, 0x0002, 0, 0);
            return;
        }
        session = new SqlSession(catalogs, catalog);
        if (requested >= 512 && requested <= 32767) packetSize = requested;

        w.EnvChange(1, catalog.Name, "master");
        // The collation sent is always this fixed one, where SQL Server reports the database's own
        // collation.
        w.EnvChangeBytes(7, Collation);
        w.EnvChange(2, "us_english", "");
        var ack = new TokenWriter();
        ack.Byte(1);
        ack.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        ack.BVarChar("Microsoft SQL Server");
        // The TDS version 7.4 and server version 15.0.2000 in this LOGINACK are fixed, where SQL
        // Server reports its own build and the TDS version it agreed with the client.
        ack.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
        w.Byte(0xAD);
        w.U16((ushort)ack.Length);
        w.Bytes(ack.ToArray());
        w.EnvChange(4, packetSize.ToString(), "4096");
        w.Done(0xFD, 0, 0, 0);
    }

    static int SkipAllHeaders(byte[] d) => BinaryPrimitives.ReadInt32LittleEndian(d);

    void Batch(byte[] d, TokenWriter w)
    {
        int start = SkipAllHeaders(d);
        string sql = Encoding.Unicode.GetString(d, start, d.Length - start);
        var output = new List<object>();
        session.ExecuteBatch(sql, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), output);
        WriteItems(w, output, false);
        w.Done(0xFD, HasError(output) ? (ushort)0x0002 : (ushort)0, 0, 0);
    }

    void Rpc(byte[] d, TokenWriter w)
    {
        var r = new TdsReader(d, SkipAllHeaders(d));
        ushort nameLen = r.U16();
        // Of the well-known procedure ids only 10 gets a name; any other id, such as that of
        // sp_prepare, becomes "?", while SQL Server runs those procedures.
        string name = nameLen == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "?") : r.UStr(nameLen);
        r.U16(); // option flags
        var args = new List<RpcArg>();
        while (r.Pos < d.Length && d[r.Pos] < 0x80)
        {
            var arg = new RpcArg { Name = r.UStr(r.Byte()) };
            byte flags = r.Byte();
            arg.Output = (flags & 0x01) != 0;
            arg.Value = r.TypedValue(out arg.Type);
            args.Add(arg);
        }

        var output = new List<object>();
        int status = 0;
        if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) && args.Count > 0)
        {
            var vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var a in args.Skip(2)) vars[a.Name] = a.Value;
            session.ExecuteBatch(args[0].Value as string ?? "", vars, output, true);
        }
        else
        {
            status = session.ExecuteRpcProc(name, args, output);
        }
        WriteItems(w, output, true);
        w.Byte(0x79);
        w.I32(status);
        ushort ordinal = 0;
        foreach (var a in args)
        {
            if (a.Output)
            {
                w.Byte(0xAC);
                w.U16(ordinal);
                w.BVarChar(a.Name);
                w.Byte(0x01);
                var col = SqlSession.ColumnFor(a.Name, a.Type, a.Value);
                w.U32(0);
                w.U16(0x0001);
                w.TypeInfo(col);
                w.Value(col, SqlSession.Convert(a.Value, col.Type));
            }
            ordinal++;
        }
        w.Done(0xFE, HasError(output) ? (ushort)0x0002 : (ushort)0, 0, 0);
    }

    static bool HasError(List<object> items) => items.Any(i => i is SqlFailure);

    static void WriteItems(TokenWriter w, List<object> items, bool rpc)
    {
        foreach (object item in items)
        {
            switch (item)
            {
                case ResultSet rs:
                    w.Byte(0x81);
                    w.U16((ushort)rs.Columns.Count);
                    foreach (var c in rs.Columns)
                    {
                        w.U32(0);
                        w.U16(0x0009); // nullable, updateable unknown
                        w.TypeInfo(c);
                        w.BVarChar(c.Name);
                    }
                    foreach (var row in rs.Rows)
                    {
                        w.Byte(0xD1);
                        for (int i = 0; i < row.Length; i++) w.Value(rs.Columns[i], row[i]);
                    }
                    w.Done(rpc || rs.InProc ? (byte)0xFF : (byte)0xFD, 0x0011, 0xC1, rs.Rows.Count);
                    break;
                case RowCount rc:
                    w.Done(rpc || rc.InProc ? (byte)0xFF : (byte)0xFD, rc.Cmd == 0 ? (ushort)0x0001 : (ushort)0x0011, rc.Cmd, rc.Count);
                    break;
                case SqlFailure f:
                    w.Error(f.Number, 1, f.Class, f.Message, f.Proc ?? "");
                    w.Done(rpc ? (byte)0xFF : (byte)0xFD, 0x0003, 0, 0);
                    break;
            }
        }
    }
}

sealed class RpcArg
{
    public string Name;
    public bool Output;
    public object Value;
    public byte Type;
}

/// <summary>Reads the RPC parameter TYPE_INFO and value forms SqlClient sends.</summary>
sealed class TdsReader
{
    readonly byte[] d;
    public int Pos;
    public TdsReader(byte[] data, int pos) { d = data; Pos = pos; }
    public byte Byte() => d[Pos++];
    public ushort U16() { var v = BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(Pos)); Pos += 2; return v; }
    public uint U32() { var v = BinaryPrimitives.ReadUInt32LittleEndian(d.AsSpan(Pos)); Pos += 4; return v; }
    public ulong U64() { var v = BinaryPrimitives.ReadUInt64LittleEndian(d.AsSpan(Pos)); Pos += 8; return v; }
    public byte[] Take(int n) { var b = d.AsSpan(Pos, n).ToArray(); Pos += n; return b; }
    public string UStr(int chars) => Encoding.Unicode.GetString(Take(chars * 2));

    static readonly DateTime Base1900 = new(1900, 1, 1);

    byte[] Plp()
    {
        ulong total = U64();
        if (total == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        for (uint n = U32(); n != 0; n = U32()) ms.Write(Take((int)n));
        return ms.ToArray();
    }

    public object TypedValue(out byte type)
    {
        type = Byte();
        switch (type)
        {
            case 0x30: return (long)Byte();
            case 0x34: return (long)(short)U16();
            case 0x38: return (long)(int)U32();
            case 0x7F: return (long)U64();
            case 0x32: return (long)Byte();
            case 0x3B: return (double)BitConverter.Int32BitsToSingle((int)U32());
            case 0x3E: return BitConverter.Int64BitsToDouble((long)U64());
            case 0x3D: return DateTime1900((int)U32(), U32());
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
            {
                Byte();
                int len = Byte();
                if (len == 0) return null;
                byte[] b = Take(len);
                return type switch
                {
                    0x26 => len switch { 1 => (long)b[0], 2 => (long)BitConverter.ToInt16(b), 4 => (long)BitConverter.ToInt32(b), _ => BitConverter.ToInt64(b) },
                    0x68 => (long)(b[0] != 0 ? 1 : 0),
                    0x6D => len == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b),
                    0x6E => len == 4 ? BitConverter.ToInt32(b) / 10000m : (((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4)) / 10000m,
                    0x6F => len == 4 ? Base1900.AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b, 2)) : DateTime1900(BitConverter.ToInt32(b), BitConverter.ToUInt32(b, 4)),
                    _ => new Guid(b).ToString().ToUpperInvariant(),
                };
            }
            case 0x6A: case 0x6C:
            {
                Byte(); Byte();
                int scale = Byte();
                int len = Byte();
                if (len == 0) return null;
                bool positive = Byte() == 1;
                var mag = new BigInteger(Take(len - 1), isUnsigned: true);
                decimal v = (decimal)mag / (decimal)BigInteger.Pow(10, scale);
                return positive ? v : -v;
            }
            case 0x28: case 0x29: case 0x2A: case 0x2B:
            {
                int scale = type == 0x28 ? 0 : Byte();
                int len = Byte();
                if (len == 0) return null;
                byte[] b = Take(len);
                int tlen = type == 0x28 ? 0 : (scale <= 2 ? 3 : scale <= 4 ? 4 : 5);
                long t = 0;
                for (int i = tlen - 1; i >= 0; i--) t = (t << 8) | b[i];
                long ticks = t * (long)Math.Pow(10, 7 - scale);
                if (type == 0x29) return new DateTime(ticks);
                int days = b[tlen] | (b[tlen + 1] << 8) | (b[tlen + 2] << 16);
                var dt = new DateTime(1, 1, 1).AddDays(days).AddTicks(ticks);
                if (type == 0x2B) dt = dt.AddMinutes(BitConverter.ToInt16(b, tlen + 3));
                return dt;
            }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
            {
                ushort max = U16();
                bool text = type != 0xA5 && type != 0xAD;
                if (text) Take(5);
                byte[] b;
                if (max == 0xFFFF) b = Plp();
                else
                {
                    ushort len = U16();
                    b = len == 0xFFFF ? null : Take(len);
                }
                if (b == null) return null;
                if (!text) return b;
                return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
            }
            case 0x63: case 0x23: case 0x22:
            {
                U32();
                if (type != 0x22) Take(5);
                uint len = U32();
                if (len == uint.MaxValue) return null;
                byte[] b = Take((int)len);
                return type == 0x22 ? b : type == 0x63 ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
            }
            default:
                throw new NotSupportedException($"RPC parameter type 0x{type:X2} is not supported");
        }
    }

    static DateTime DateTime1900(int days, uint ticks300) => Base1900.AddDays(days).AddMilliseconds(Math.Round(ticks300 * 10 / 3.0));
}

/// <summary>Builds the token stream of one response.</summary>
sealed class TokenWriter
{
    readonly MemoryStream ms = new();
    public int Length => (int)ms.Length;
    public byte[] ToArray() => ms.ToArray();
    public void Byte(byte b) => ms.WriteByte(b);
    public void Bytes(byte[] b) => ms.Write(b);
    public void U16(ushort v) { Span<byte> s = stackalloc byte[2]; BinaryPrimitives.WriteUInt16LittleEndian(s, v); ms.Write(s); }
    public void U16BE(ushort v) { Span<byte> s = stackalloc byte[2]; BinaryPrimitives.WriteUInt16BigEndian(s, v); ms.Write(s); }
    public void U32(uint v) { Span<byte> s = stackalloc byte[4]; BinaryPrimitives.WriteUInt32LittleEndian(s, v); ms.Write(s); }
    public void I32(int v) => U32((uint)v);
    public void U64(ulong v) { Span<byte> s = stackalloc byte[8]; BinaryPrimitives.WriteUInt64LittleEndian(s, v); ms.Write(s); }
    public void BVarChar(string s) { Byte((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void UsVarChar(string s) { U16((ushort)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    public void Done(byte token, ushort status, ushort cmd, long count)
    {
        Byte(token);
        U16(status);
        U16(cmd);
        U64((ulong)count);
    }

    public void EnvChange(byte type, string newValue, string oldValue)
    {
        Byte(0xE3);
        U16((ushort)(3 + 2 * (newValue.Length + oldValue.Length)));
        Byte(type);
        BVarChar(newValue);
        BVarChar(oldValue);
    }

    public void EnvChangeBytes(byte type, byte[] value)
    {
        Byte(0xE3);
        U16((ushort)(3 + value.Length));
        Byte(type);
        Byte((byte)value.Length);
        Bytes(value);
        Byte(0);
    }

    public void Error(int number, byte state, byte cls, string message, string proc)
    {
        if (message.Length > 4000) message = message[..4000];
        // The server name in every error is this fixed text, where SQL Server sends its own
        // instance name.
        const string server = "ZENTADEX";
        Byte(0xAA);
        U16((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + proc.Length * 2 + 4));
        I32(number);
        Byte(state);
        Byte(cls);
        UsVarChar(message);
        BVarChar(server);
        BVarChar(proc);
        // The line number is always 1, where SQL Server sends the line of the batch that raised
        // the error.
        I32(1);
    }

    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    public void TypeInfo(Column c)
    {
        switch (c.Type)
        {
            case SqlType.Int: Byte(0x26); Byte(4); break;
            case SqlType.BigInt: Byte(0x26); Byte(8); break;
            case SqlType.SmallInt: Byte(0x26); Byte(2); break;
            case SqlType.TinyInt: Byte(0x26); Byte(1); break;
            case SqlType.Bit: Byte(0x68); Byte(1); break;
            case SqlType.Float: Byte(0x6D); Byte(8); break;
            // Decimals always go out as precision 38 with the column's scale, where SQL Server
            // sends the column's declared precision.
            case SqlType.Decimal: Byte(0x6A); Byte(17); Byte(38); Byte(c.Scale); break;
            case SqlType.DateTime: Byte(0x6F); Byte(8); break;
            case SqlType.VarBinary: Byte(0xA5); U16(c.Max ? (ushort)0xFFFF : (ushort)8000); break;
            // Every type not listed above is described as nvarchar with the fixed collation, where
            // SQL Server describes each column by its own type.
            default: Byte(0xE7); U16(c.Max ? (ushort)0xFFFF : (ushort)8000); Bytes(Collation); break;
        }
    }

    public void Value(Column c, object v)
    {
        switch (c.Type)
        {
            case SqlType.Int: case SqlType.BigInt: case SqlType.SmallInt: case SqlType.TinyInt:
            {
                int len = c.Type switch { SqlType.Int => 4, SqlType.BigInt => 8, SqlType.SmallInt => 2, _ => 1 };
                if (v == null) { Byte(0); break; }
                Byte((byte)len);
                long l = System.Convert.ToInt64(v);
                for (int i = 0; i < len; i++) Byte((byte)(l >> (8 * i)));
                break;
            }
            case SqlType.Bit:
                if (v == null) Byte(0); else { Byte(1); Byte((bool)v ? (byte)1 : (byte)0); }
                break;
            case SqlType.Float:
                if (v == null) Byte(0); else { Byte(8); U64((ulong)BitConverter.DoubleToInt64Bits((double)v)); }
                break;
            case SqlType.Decimal:
                if (v == null) { Byte(0); break; }
                {
                    decimal m = (decimal)v;
                    var unscaled = BigInteger.Abs(new BigInteger(Math.Round(m, c.Scale) * (decimal)BigInteger.Pow(10, c.Scale)));
                    Byte(17);
                    Byte(m >= 0 ? (byte)1 : (byte)0);
                    var bytes = new byte[16];
                    unscaled.TryWriteBytes(bytes, out _, isUnsigned: true);
                    Bytes(bytes);
                }
                break;
            case SqlType.DateTime:
                if (v == null) { Byte(0); break; }
                {
                    var dt = (DateTime)v;
                    int days = (dt.Date - new DateTime(1900, 1, 1)).Days;
                    long ticks = (long)Math.Round(dt.TimeOfDay.TotalMilliseconds * 0.3);
                    if (ticks >= 25920000) { days++; ticks = 0; }
                    Byte(8);
                    I32(days);
                    U32((uint)ticks);
                }
                break;
            default:
            {
                byte[] b = v == null ? null : v as byte[] ?? Encoding.Unicode.GetBytes((string)v);
                if (c.Max)
                {
                    if (b == null) { U64(ulong.MaxValue); break; }
                    U64((ulong)b.Length);
                    if (b.Length > 0) { U32((uint)b.Length); Bytes(b); }
                    U32(0);
                }
                else if (b == null) U16(0xFFFF);
                else { U16((ushort)b.Length); Bytes(b); }
                break;
            }
        }
    }
}
