// Stand-in for SQL Server (for the Sk1 program's tests and examples).
// This file: the TDS 7.4 protocol as SqlClient speaks it over TCP - packets, PRELOGIN, LOGIN7,
// SQL batches, RPC requests, transaction manager requests, bulk load and attention - and the
// reading and writing of the token stream (COLMETADATA, ROW, DONE, ERROR, ENVCHANGE, RETURNVALUE...).
using System.Net.Sockets;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

// A result column as described to the client.
public sealed class Column
{
    public string Name = ""; public SqlType Type; public bool Nullable = true, Identity, Key, Hidden;
    public string BaseTable, BaseColumn; // for browse mode (COLINFO/TABNAME)
    public string Default;               // SQLite text of a table column's DEFAULT
}

// The TYPE_INFO of a parameter or bulk-load column as the client described it.
public sealed class TypeInfo
{
    public byte Tds; public int MaxLen; public byte Prec, Scale; public SqlType Sql;
    public bool Plp => MaxLen == 0xFFFF && Tds is 0xA5 or 0xA7 or 0xE7 or 0xEF or 0xAD or 0xAF;
    public bool Long => Tds is 0x22 or 0x23 or 0x63;
}

public sealed class TdsReader
{
    readonly byte[] b; public int Pos;
    public TdsReader(byte[] data, int pos = 0) { b = data; Pos = pos; }
    public bool End => Pos >= b.Length;
    public byte Byte() => b[Pos++];
    public byte Peek() => b[Pos];
    public ushort UShort() { Pos += 2; return BitConverter.ToUInt16(b, Pos - 2); }
    public int Int() { Pos += 4; return BitConverter.ToInt32(b, Pos - 4); }
    public uint UInt() { Pos += 4; return BitConverter.ToUInt32(b, Pos - 4); }
    public long Long() { Pos += 8; return BitConverter.ToInt64(b, Pos - 8); }
    public byte[] Bytes(int n) { var r = b[Pos..(Pos + n)]; Pos += n; return r; }
    public string Str(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
    public string BVarChar() => Str(Byte());
    public string UsVarChar() => Str(UShort());
    public void SkipAllHeaders() => Pos += BitConverter.ToInt32(b, Pos);

    public TypeInfo ReadTypeInfo(bool colMeta)
    {
        var t = new TypeInfo { Tds = Byte() };
        switch (t.Tds)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24: t.MaxLen = Byte(); break;
            case 0x6A: case 0x6C: t.MaxLen = Byte(); t.Prec = Byte(); t.Scale = Byte(); break;
            case 0x29: case 0x2A: case 0x2B: t.Scale = Byte(); break;
            case 0xA7: case 0xAF: case 0xE7: case 0xEF: t.MaxLen = UShort(); Pos += 5; break;
            case 0xA5: case 0xAD: t.MaxLen = UShort(); break;
            case 0x23: case 0x63: t.MaxLen = Int(); Pos += 5; if (colMeta) SkipTableName(); break;
            case 0x22: t.MaxLen = Int(); if (colMeta) SkipTableName(); break;
            case 0x30: t.MaxLen = 1; break;
            case 0x32: t.MaxLen = 1; break;
            case 0x34: t.MaxLen = 2; break;
            case 0x38: case 0x3B: case 0x7A: case 0x3A: t.MaxLen = 4; break;
            case 0x7F: case 0x3E: case 0x3C: case 0x3D: t.MaxLen = 8; break;
            case 0x28: case 0x1F: break;
            default: throw new SqlError(8009, $"The incoming tabular data stream (TDS) uses an unsupported data type 0x{t.Tds:X2}.");
        }
        int chars = t.MaxLen == 0xFFFF ? -1 : t.MaxLen / 2;
        t.Sql = t.Tds switch
        {
            0x26 or 0x30 or 0x34 or 0x38 or 0x7F => t.MaxLen switch { 1 => new(K.TinyInt), 2 => new(K.SmallInt), 8 => SqlType.BigInt, _ => SqlType.Int },
            0x68 or 0x32 => SqlType.Bit,
            0x6D or 0x3B or 0x3E => t.MaxLen == 4 ? new(K.Real) : SqlType.Float,
            0x6E or 0x3C or 0x7A => t.MaxLen == 4 ? new(K.SmallMoney) : SqlType.Money,
            0x6F or 0x3D or 0x3A => t.MaxLen == 4 ? new(K.SmallDateTime) : SqlType.DateTime,
            0x6A or 0x6C => SqlType.Dec(t.Prec, t.Scale),
            0x24 => new(K.Guid),
            0x28 => new(K.Date), 0x29 => new(K.Time), 0x2A or 0x2B => new(K.DateTime2),
            0xA7 => new(K.VarChar, t.MaxLen == 0xFFFF ? -1 : t.MaxLen), 0xAF => new(K.Char, t.MaxLen),
            0xE7 => new(K.NVarChar, chars), 0xEF => new(K.NChar, chars),
            0xA5 => new(K.VarBinary, t.MaxLen == 0xFFFF ? -1 : t.MaxLen), 0xAD => new(K.Binary, t.MaxLen),
            0x23 => new(K.Text, -1), 0x63 => new(K.NText, -1), 0x22 => new(K.Image, -1),
            _ => SqlType.Null
        };
        return t;
    }

    void SkipTableName() { int parts = Byte(); for (int i = 0; i < parts; i++) UsVarChar(); }

    // Reads one value in the given TYPE_INFO; returns a CLR value or null.
    public object ReadValue(TypeInfo t, bool bulkRow)
    {
        if (t.Plp)
        {
            ulong total = (ulong)Long();
            if (total == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            for (uint n; (n = UInt()) != 0;) ms.Write(Bytes((int)n));
            return Text(t, ms.ToArray());
        }
        if (t.Long)
        {
            if (bulkRow) { int ptr = Byte(); if (ptr == 0) return null; Pos += ptr + 8; }
            int n = Int();
            if (n == -1) return null;
            return Text(t, Bytes(n));
        }
        int len = t.Tds switch
        {
            0xA7 or 0xAF or 0xE7 or 0xEF or 0xA5 or 0xAD => UShort() is var u && u == 0xFFFF ? -1 : u,
            0x30 or 0x32 or 0x34 or 0x38 or 0x7F or 0x3B or 0x3E or 0x3C or 0x7A or 0x3A or 0x3D => t.MaxLen,
            0x1F => 0,
            _ => Byte()
        };
        if (len <= 0 && !(len == 0 && t.Tds is 0xA7 or 0xAF or 0xE7 or 0xEF or 0xA5 or 0xAD)) return null;
        var start = Pos;
        Pos += len;
        switch (t.Tds)
        {
            case 0x26: case 0x30: case 0x34: case 0x38: case 0x7F:
                return len switch { 1 => (object)b[start], 2 => BitConverter.ToInt16(b, start), 4 => BitConverter.ToInt32(b, start), _ => BitConverter.ToInt64(b, start) };
            case 0x68: case 0x32: return b[start] != 0;
            case 0x6D: case 0x3B: case 0x3E: return len == 4 ? BitConverter.ToSingle(b, start) : BitConverter.ToDouble(b, start);
            case 0x6E: case 0x3C: case 0x7A:
                return (len == 4 ? BitConverter.ToInt32(b, start) : ((long)BitConverter.ToInt32(b, start) << 32) | BitConverter.ToUInt32(b, start + 4)) / 10000m;
            case 0x6F: case 0x3D: case 0x3A:
                return len == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b, start)).AddMinutes(BitConverter.ToUInt16(b, start + 2))
                    : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b, start)).AddTicks((long)Math.Round(BitConverter.ToUInt32(b, start + 4) * (10_000_000 / 300.0)));
            case 0x6A: case 0x6C:
                {
                    var mag = new BigInteger(b.AsSpan(start + 1, len - 1), isUnsigned: true);
                    var d = (decimal)mag / (decimal)BigInteger.Pow(10, t.Scale);
                    return b[start] == 1 ? d : -d;
                }
            case 0x24: return new Guid(b.AsSpan(start, 16));
            case 0x28: return DateFrom3(start);
            case 0x29: return new DateTime(1900, 1, 1) + TimeSpan.FromTicks(TimeTicks(start, len, t.Scale));
            case 0x2A: case 0x2B:
                {
                    int tl = len - 3 - (t.Tds == 0x2B ? 2 : 0);
                    var d = DateFrom3(start + tl).AddTicks(TimeTicks(start, tl, t.Scale));
                    return t.Tds == 0x2B ? d.AddMinutes(BitConverter.ToInt16(b, start + tl + 3)) : d;
                }
        }
        return Text(t, b[start..(start + len)]);
    }

    DateTime DateFrom3(int p) => new DateTime(1, 1, 1).AddDays(b[p] | (b[p + 1] << 8) | (b[p + 2] << 16));
    long TimeTicks(int p, int n, int scale)
    {
        long v = 0; for (int i = n - 1; i >= 0; i--) v = (v << 8) | b[p + i];
        for (int i = scale; i < 7; i++) v *= 10;
        return v;
    }
    static object Text(TypeInfo t, byte[] data) => t.Tds switch
    {
        0xE7 or 0xEF or 0x63 => Encoding.Unicode.GetString(data),
        0xA7 or 0xAF or 0x23 => Tds.Ansi.GetString(data),
        _ => data
    };
}

public sealed class TdsWriter
{
    readonly MemoryStream ms = new();
    int lastDone = -1;
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
    public int Length => (int)ms.Length;

    public void B(byte v) => ms.WriteByte(v);
    public void U16(int v) { B((byte)v); B((byte)(v >> 8)); }
    public void I32(int v) => ms.Write(BitConverter.GetBytes(v));
    public void I64(long v) => ms.Write(BitConverter.GetBytes(v));
    public void Raw(byte[] v) => ms.Write(v);
    public void BVarChar(string s) { s ??= ""; B((byte)s.Length); Raw(Encoding.Unicode.GetBytes(s)); }
    public void UsVarChar(string s) { s ??= ""; U16(s.Length); Raw(Encoding.Unicode.GetBytes(s)); }

    // A token with a USHORT length prefix, the body written by the action.
    void Sized(byte token, Action body)
    {
        B(token); long at = ms.Position; U16(0); body();
        long end = ms.Position; ms.Position = at; U16((int)(end - at - 2)); ms.Position = end;
    }

    public void EnvChange(byte type, string nv, string ov) => Sized(0xE3, () => { B(type); BVarChar(nv); BVarChar(ov); });
    public void EnvChange(byte type, byte[] nv, byte[] ov) => Sized(0xE3, () => { B(type); B((byte)nv.Length); Raw(nv); B((byte)ov.Length); Raw(ov); });

    public readonly List<(bool Error, int Number, string Text)> Log = new(); // messages written, for the script runner

    public void Message(bool error, int number, string msg, int cls = 16, string proc = "", int line = 1)
    {
        Log.Add((error, number, msg));
        WriteMessage(error, number, msg, cls, proc, line);
    }

    void WriteMessage(bool error, int number, string msg, int cls, string proc, int line) => Sized(error ? (byte)0xAA : (byte)0xAB, () =>
    {
        I32(number); B(1); B((byte)cls); UsVarChar(msg); BVarChar(Environment.MachineName); BVarChar(proc); I32(line);
    });

    public void LoginAck() => Sized(0xAD, () =>
    {
        B(1); Raw(new byte[] { 0x74, 0x00, 0x00, 0x04 }); BVarChar("Microsoft SQL Server"); Raw(new byte[] { 16, 0, 0x03, 0xE8 });
    });

    public void Done(byte token, int status, int curCmd, long count)
    {
        B(token); lastDone = Length; U16(status); U16(curCmd); I64(count);
    }

    // Clears DONE_MORE on the last DONE if nothing followed it; else adds a final DONE.
    public void Finish(byte token = 0xFD, int status = 0)
    {
        if (lastDone >= 0 && lastDone + 12 == Length)
        {
            var buf = ms.GetBuffer(); buf[lastDone] &= 0xFE;
            if ((status & 2) != 0) buf[lastDone] |= 2;
            buf[lastDone - 1] = token;
        }
        else Done(token, status, 0, 0);
    }

    public byte[] ToArray() => ms.ToArray();

    public void ReturnStatus(int v) { B(0x79); I32(v); }

    public void ReturnValue(int ordinal, string name, SqlType t, object clr)
    {
        B(0xAC); U16(ordinal); BVarChar(name); B(1); I32(0); U16(1); TypeInfoOf(t); Value(t, clr);
    }

    public void ColMetadata(IList<Column> cols, bool browse)
    {
        B(0x81); U16(cols.Count);
        foreach (var c in cols)
        {
            I32(0);
            int f = (c.Nullable ? 1 : 0) | (c.Identity ? 0x10 : 0) | (c.BaseTable != null && !c.Identity ? 0x08 : 0) | (browse && c.Key ? 0x4000 : 0) | (c.Hidden ? 0x2000 : 0);
            U16(f); TypeInfoOf(c.Type); BVarChar(c.Name);
        }
        if (!browse) return;
        var tables = cols.Where(c => c.BaseTable != null).Select(c => c.BaseTable).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        Sized(0xA4, () => { foreach (var t in tables) { B(1); UsVarChar(t); } });
        Sized(0xA5, () =>
        {
            for (int i = 0; i < cols.Count; i++)
            {
                var c = cols[i]; int tn = c.BaseTable == null ? 0 : tables.FindIndex(t => t.Equals(c.BaseTable, StringComparison.OrdinalIgnoreCase)) + 1;
                bool diff = c.BaseColumn != null && c.BaseColumn != c.Name;
                B((byte)(i + 1)); B((byte)tn); B((byte)((tn == 0 ? 4 : 0) | (c.Key ? 8 : 0) | (c.Hidden ? 0x10 : 0) | (diff ? 0x20 : 0)));
                if (diff) BVarChar(c.BaseColumn);
            }
        });
    }

    public void Row(IList<Column> cols, object[] vals)
    {
        B(0xD1);
        for (int i = 0; i < cols.Count; i++) Value(cols[i].Type, vals[i], cols[i].Nullable);
    }

    static bool IsMax(SqlType t) => t.Len < 0 || (t.IsBinary ? t.Len > 8000 : t.Len > 4000) || t.Kind is K.Text or K.NText or K.Image;

    public void TypeInfoOf(SqlType t)
    {
        switch (t.Kind)
        {
            case K.Bit: B(0x68); B(1); break;
            case K.TinyInt: B(0x26); B(1); break;
            case K.SmallInt: B(0x26); B(2); break;
            case K.Int: case K.Null: B(0x26); B(4); break;
            case K.BigInt: B(0x26); B(8); break;
            // SMALLMONEY is described as 8-byte MONEYN here, so clients read it as money. SQL
            // Server describes smallmoney as a 4-byte MONEYN.
            case K.Money: case K.SmallMoney: B(0x6E); B(8); break;
            case K.Decimal: B(0x6A); B(DecLen(t.Prec)); B(t.Prec == 0 ? (byte)18 : t.Prec); B(t.Scale); break;
            case K.Real: B(0x6D); B(4); break;
            case K.Float: B(0x6D); B(8); break;
            // Every date and time kind is described as an 8-byte DATETIMN, and Value writes it as
            // a days-and-1/300-second pair. That includes date, time, smalldatetime and datetime2,
            // so clients get datetime values at datetime precision. SQL Server sends date, time
            // and datetime2 with their own TDS types and scales.
            case K.Date: case K.SmallDateTime: case K.DateTime: case K.DateTime2: case K.Time: B(0x6F); B(8); break;
            case K.Guid: B(0x24); B(16); break;
            // Binary and image columns are all described as VARBINARY, image as varbinary(max).
            // SQL Server describes binary as BIGBINARY and image with its own legacy type.
            case K.Binary: case K.VarBinary: case K.Image: B(0xA5); U16(IsMax(t) ? 0xFFFF : Math.Max(1, t.Len)); break;
            // Every character kind is described as NVARCHAR with the fixed collation, so varchar,
            // char, text and ntext columns reach clients as nvarchar. SQL Server sends each with
            // its own type and the column's own collation.
            default: B(0xE7); U16(IsMax(t) ? 0xFFFF : Math.Max(1, t.Len) * 2); Raw(Collation); break;
        }
    }

    // Decimals always go as 17 bytes (as SQL Server sends them); SqlBulkCopy writes 17 bytes whatever the length says.
    static byte DecLen(int p) => 17;

    // A value; non-nullable fixed-size columns go without a length byte, as the client reads them as fixed types.
    public void Value(SqlType t, object v, bool nullable = true)
    {
        if (!nullable && (t.IsInteger || t.Kind is K.Money or K.SmallMoney or K.Real or K.Float || t.IsDate))
        {
            var at = Length; Value(t, v ?? Conv.ToClr(0L, t), true);
            var buf = ms.GetBuffer(); Array.Copy(buf, at + 1, buf, at, Length - at - 1); ms.SetLength(Length - 1); ms.Position = ms.Length;
            return;
        }
        switch (t.Kind)
        {
            case K.Bit: if (v == null) B(0); else { B(1); B((bool)v ? (byte)1 : (byte)0); } return;
            case K.TinyInt: case K.SmallInt: case K.Int: case K.BigInt: case K.Null:
                {
                    int n = t.Kind switch { K.TinyInt => 1, K.SmallInt => 2, K.BigInt => 8, _ => 4 };
                    if (v == null) { B(0); return; }
                    long l = Convert.ToInt64(v); B((byte)n);
                    for (int i = 0; i < n; i++) B((byte)(l >> (8 * i)));
                    return;
                }
            case K.Money: case K.SmallMoney:
                {
                    if (v == null) { B(0); return; }
                    long m = (long)Conv.Unscaled(Convert.ToDecimal(v), 4);
                    B(8); I32((int)(m >> 32)); I32((int)m); return;
                }
            case K.Decimal:
                {
                    if (v == null) { B(0); return; }
                    int n = DecLen(t.Prec);
                    var u = Conv.Unscaled(Convert.ToDecimal(v), t.Scale);
                    B((byte)n); B(u.Sign < 0 ? (byte)0 : (byte)1);
                    var mag = BigInteger.Abs(u).ToByteArray(isUnsigned: true);
                    var buf = new byte[n - 1]; Array.Copy(mag, buf, Math.Min(mag.Length, buf.Length)); Raw(buf); return;
                }
            case K.Real: if (v == null) B(0); else { B(4); Raw(BitConverter.GetBytes((float)Convert.ToDouble(v))); } return;
            case K.Float: if (v == null) B(0); else { B(8); Raw(BitConverter.GetBytes(Convert.ToDouble(v))); } return;
            case K.Date: case K.SmallDateTime: case K.DateTime: case K.DateTime2: case K.Time:
                {
                    if (v == null) { B(0); return; }
                    var d = (DateTime)v; var b = new DateTime(1900, 1, 1);
                    int days = (int)Math.Floor((d.Date - b).TotalDays);
                    long t300 = (long)Math.Round(d.TimeOfDay.Ticks * 300.0 / 10_000_000);
                    if (t300 >= 300L * 86400) { days++; t300 = 0; }
                    B(8); I32(days); I32((int)(uint)t300); return;
                }
            case K.Guid: if (v == null) B(0); else { B(16); Raw(((Guid)v).ToByteArray()); } return;
        }
        byte[] data = v switch { null => null, byte[] x => x, _ => Encoding.Unicode.GetBytes(v.ToString()) };
        if (IsMax(t))
        {
            if (data == null) { I64(-1); return; }
            I64(data.Length);
            if (data.Length > 0) { I32(data.Length); Raw(data); }
            I32(0);
        }
        else if (data == null) U16(0xFFFF);
        else { U16(data.Length); Raw(data); }
    }
}

// One client connection: reads requests, hands them to its Session, sends the replies.
public sealed class TdsConnection
{
    readonly NetworkStream net; readonly Session session; int packetSize = 4096; byte packetId;

    public TdsConnection(TcpClient c, Database db) { net = c.GetStream(); session = new Session(db); }

    public void Run()
    {
        try
        {
            while (true)
            {
                var (type, status, data) = ReadMessage();
                if (data == null) break;
                if ((status & 0x08) != 0 || (status & 0x10) != 0) session.Reset((status & 0x10) != 0);
                var w = new TdsWriter(); var r = new TdsReader(data);
                switch (type)
                {
                    case 18: Send(PreLogin()); continue;
                    case 16: Login(r, w); break;
                    case 1: r.SkipAllHeaders(); session.Batch(Encoding.Unicode.GetString(data, r.Pos, data.Length - r.Pos), w); break;
                    case 3: r.SkipAllHeaders(); session.Rpc(r, w); break;
                    case 14: r.SkipAllHeaders(); session.TransactionRequest(r, w); break;
                    case 7: session.BulkLoad(r, w); break;
                    case 6: w.Done(0xFD, 0x20, 0, 0); break;
                    default: w.Message(true, 4014, $"Unsupported TDS packet type {type}.", 20); w.Done(0xFD, 2, 0, 0); break;
                }
                Send(w.ToArray());
            }
        }
        catch (IOException) { }
        catch (SocketException) { }
        catch (Exception e) { Console.Error.WriteLine("connection error: " + e); }
        finally { session.Close(); net.Dispose(); }
    }

    (int, int, byte[]) ReadMessage()
    {
        var body = new MemoryStream(); var hdr = new byte[8]; int type = 0, status = 0;
        do
        {
            if (!Fill(hdr)) return (0, 0, null);
            type = hdr[0]; status |= hdr[1];
            var chunk = new byte[((hdr[2] << 8) | hdr[3]) - 8];
            if (!Fill(chunk)) return (0, 0, null);
            body.Write(chunk);
        } while ((hdr[1] & 1) == 0);
        if (dump) Console.Error.WriteLine($">> {type}: " + Convert.ToHexString(body.ToArray()));
        return (type, status, body.ToArray());
    }

    bool Fill(byte[] buf)
    {
        for (int got = 0, n; got < buf.Length; got += n)
            if ((n = net.Read(buf, got, buf.Length - got)) == 0) return false;
        return true;
    }

    static readonly bool dump = Environment.GetEnvironmentVariable("SK1_TDS_DUMP") == "1";

    void Send(byte[] payload)
    {
        if (dump) Console.Error.WriteLine("<< " + Convert.ToHexString(payload));
        int max = packetSize - 8, off = 0;
        do
        {
            int n = Math.Min(max, payload.Length - off);
            var pkt = new byte[n + 8];
            pkt[0] = 4; pkt[1] = (byte)(off + n >= payload.Length ? 1 : 0);
            pkt[2] = (byte)((n + 8) >> 8); pkt[3] = (byte)(n + 8); pkt[5] = 0x33; pkt[6] = ++packetId;
            Array.Copy(payload, off, pkt, 8, n);
            net.Write(pkt); off += n;
        } while (off < payload.Length);
        net.Flush();
    }

    /// <summary>
    /// The reply is the same for every client and ignores the client's PRELOGIN options, so this
    /// stub never switches the connection to TLS. SQL Server reads the client's options and can
    /// negotiate encryption.
    /// </summary>
    static byte[] PreLogin()
    {
        // VERSION, ENCRYPTION (ENCRYPT_NOT_SUP), INSTOPT, THREADID, MARS, terminator, then the data.
        byte[][] opts = { new byte[] { 16, 0, 0x03, 0xE8, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, Array.Empty<byte>(), new byte[] { 0 } };
        var w = new TdsWriter(); int off = opts.Length * 5 + 1;
        for (int i = 0; i < opts.Length; i++) { w.B((byte)i); w.B((byte)(off >> 8)); w.B((byte)off); w.B(0); w.B((byte)opts[i].Length); off += opts[i].Length; }
        w.B(0xFF);
        foreach (var o in opts) w.Raw(o);
        return w.ToArray();
    }

    void Login(TdsReader r, TdsWriter w)
    {
        r.Pos = 8; int size = r.Int();
        string Field(int at) { r.Pos = at; int off = r.UShort(), len = r.UShort(); r.Pos = off; return r.Str(len); }
        // Only the database and user fields of LOGIN7 are read, and the password is never looked
        // at, so any credentials log in. SQL Server authenticates the login.
        string db = Field(68), user = Field(40);
        packetSize = size >= 512 && size <= 32767 ? size : 4096;
        session.User = user;
        if (db != "" && !db.Equals(Database.Name, StringComparison.OrdinalIgnoreCase) && !db.Equals("master", StringComparison.OrdinalIgnoreCase))
        {
            w.Message(true, 4060, $"Cannot open database \"{db}\" requested by the login. The login failed.", 11);
            w.Done(0xFD, 2, 0, 0); return;
        }
        // A login that asks for master still lands in Database.Name, because only one database
        // exists here. SQL Server would set the context to master.
        w.EnvChange(1, Database.Name, "master");
        w.Message(false, 5701, $"Changed database context to '{Database.Name}'.", 0);
        w.EnvChange(7, TdsWriter.Collation, Array.Empty<byte>());
        w.EnvChange(2, "us_english", "");
        w.LoginAck();
        w.EnvChange(4, packetSize.ToString(), "4096");
        w.Done(0xFD, 0, 0, 0);
    }
}

public static class Tds
{
    public static readonly Encoding Ansi;
    static Tds() { Encoding.RegisterProvider(CodePagesEncodingProvider.Instance); Ansi = Encoding.GetEncoding(1252); }
}
