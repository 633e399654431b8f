// Stand-in for SQL Server (for the Sk1 program's tests and examples).
// This file: the SQL Server data types, how their values are stored in SQLite
// (integers, doubles, 'yyyy-MM-dd HH:mm:ss.fff' text, text, blobs) and the conversions
// between stored values, client (CLR) values and CAST/CONVERT targets.
using System.Globalization;
using System.Numerics;
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

// Ordered by SQL Server's data type precedence (higher value wins in an expression).
public enum K
{
    Null, Binary, VarBinary, Char, VarChar, NChar, NVarChar, Guid, Image, Text, NText,
    Bit, TinyInt, SmallInt, Int, BigInt, SmallMoney, Money, Decimal, Real, Float,
    Time, Date, SmallDateTime, DateTime, DateTime2
}

public sealed class SqlType
{
    public K Kind; public int Len; public byte Prec, Scale; // Len: chars or bytes, -1 = max
    public SqlType(K k, int len = 0, byte prec = 0, byte scale = 0) { Kind = k; Len = len; Prec = prec; Scale = scale; }

    public static readonly SqlType Null = new(K.Null), Bit = new(K.Bit), Int = new(K.Int), BigInt = new(K.BigInt),
        Money = new(K.Money), Float = new(K.Float), DateTime = new(K.DateTime), NVarChar = new(K.NVarChar, 4000),
        NVarCharMax = new(K.NVarChar, -1), VarBinaryMax = new(K.VarBinary, -1), Ident = new(K.Decimal, 0, 38, 0);
    public static SqlType Dec(int p, int s) => new(K.Decimal, 0, (byte)Math.Min(38, p), (byte)Math.Min(38, s));

    public bool IsString => Kind is K.Char or K.VarChar or K.NChar or K.NVarChar or K.Text or K.NText or K.Guid;
    public bool IsBinary => Kind is K.Binary or K.VarBinary or K.Image;
    public bool IsDate => Kind is K.Date or K.SmallDateTime or K.DateTime or K.DateTime2 or K.Time;
    public bool IsInteger => Kind is K.Bit or K.TinyInt or K.SmallInt or K.Int or K.BigInt;
    public bool IsExact => Kind is K.Money or K.SmallMoney or K.Decimal;
    public bool IsNumeric => IsInteger || IsExact || Kind is K.Real or K.Float;
    public int ExactScale => Kind is K.Money or K.SmallMoney ? 4 : Scale;
    public string Affinity => IsInteger ? "INTEGER" : IsNumeric ? "REAL" : IsBinary ? "BLOB" : "TEXT";

    public override string ToString() => Kind switch
    {
        K.Decimal => $"decimal({Prec},{Scale})",
        K.Char or K.VarChar or K.NChar or K.NVarChar or K.Binary or K.VarBinary => $"{Kind.ToString().ToLowerInvariant()}({(Len < 0 ? "max" : Len.ToString())})",
        K.Guid => "uniqueidentifier",
        _ => Kind.ToString().ToLowerInvariant()
    };

    public static SqlType Higher(SqlType a, SqlType b)
    {
        if (a == null || a.Kind == K.Null) return b ?? Null;
        if (b == null || b.Kind == K.Null) return a;
        if (a.Kind == K.Decimal && b.Kind == K.Decimal) return Dec(Math.Max(a.Prec, b.Prec), Math.Max(a.Scale, b.Scale));
        if (a.Kind == b.Kind && a.IsString) return new SqlType(a.Kind, a.Len < 0 || b.Len < 0 ? -1 : Math.Max(a.Len, b.Len));
        return a.Kind >= b.Kind ? a : b;
    }

    // From a T-SQL type name as written (also SqlDbType names used by "insert bulk").
    public static SqlType Parse(string name, IList<string> args)
    {
        string a0 = args.Count > 0 ? args[0] : null;
        int len = a0 == null ? 1 : a0.Equals("max", StringComparison.OrdinalIgnoreCase) ? -1 : int.Parse(a0);
        switch (name.ToLowerInvariant())
        {
            case "bit": return Bit;
            case "tinyint": return new(K.TinyInt);
            case "smallint": return new(K.SmallInt);
            case "int": case "integer": return Int;
            case "bigint": return BigInt;
            case "money": return Money;
            case "smallmoney": return new(K.SmallMoney);
            case "decimal": case "numeric": case "dec":
                return Dec(a0 == null ? 18 : int.Parse(a0), args.Count > 1 ? int.Parse(args[1]) : 0);
            case "float": return a0 != null && int.Parse(a0) <= 24 ? new(K.Real) : Float;
            case "real": return new(K.Real);
            case "datetime": return DateTime;
            case "smalldatetime": return new(K.SmallDateTime);
            case "date": return new(K.Date);
            // datetimeoffset is read as datetime2 here, so the offset is dropped; SQL Server keeps
            // datetimeoffset as its own type.
            case "datetime2": case "datetimeoffset": return new(K.DateTime2);
            case "time": return new(K.Time);
            case "char": return new(K.Char, len);
            // varchar, nvarchar, binary and varbinary with no length get 30 here in every use,
            // where SQL Server gives 30 only in CAST and CONVERT and 1 in a declaration. char and
            // nchar get 1 even in CAST, where SQL Server gives 30.
            case "varchar": return new(K.VarChar, a0 == null ? 30 : len);
            case "nchar": return new(K.NChar, len);
            case "nvarchar": case "sysname": return new(K.NVarChar, a0 == null ? (name == "sysname" ? 128 : 30) : len);
            case "text": return new(K.Text, -1);
            case "ntext": case "xml": return new(K.NText, -1);
            case "binary": return new(K.Binary, a0 == null ? 30 : len);
            // timestamp and rowversion become an ordinary varbinary(30) here, where SQL Server
            // gives an 8-byte binary value that the server fills in on each insert and update.
            case "varbinary": case "timestamp": case "rowversion": return new(K.VarBinary, a0 == null ? 30 : len);
            case "image": return new(K.Image, -1);
            case "uniqueidentifier": return new(K.Guid);
            case "sql_variant": return NVarChar;
        }
        throw new SqlError(2715, $"Column, parameter, or variable: Cannot find data type {name}.");
    }

    public static SqlType From(DataTypeReference dt)
    {
        var args = new List<string>();
        if (dt is ParameterizedDataTypeReference p)
            foreach (var l in p.Parameters) args.Add(l is MaxLiteral ? "max" : l.Value);
        string name = dt is SqlDataTypeReference s ? s.SqlDataTypeOption.ToString() : dt.Name.BaseIdentifier.Value;
        if (name == "Sql_Variant") name = "sql_variant";
        return Parse(name, args);
    }
}

public class SqlError : Exception
{
    public int Number, Class;
    public SqlError(int number, string msg, int cls = 16) : base(msg) { Number = number; Class = cls; }
}

public static class Conv
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    public const string DateFmt = "yyyy-MM-dd HH:mm:ss.fff";
    static readonly DateTime Base1900 = new(1900, 1, 1);

    public static string Fmt(DateTime d) => d.ToString(DateFmt, Inv);

    // Client (CLR) value -> value stored in SQLite.
    public static object ToStore(object v) => v switch
    {
        null or DBNull => null,
        bool b => b ? 1L : 0L,
        byte or sbyte or short or ushort or int or uint or long => Convert.ToInt64(v),
        decimal m => (double)m,
        float f => (double)f,
        double d => d,
        DateTime d => Fmt(d),
        DateTimeOffset o => Fmt(o.DateTime),
        TimeSpan t => t.ToString(),
        Guid g => g.ToString().ToUpperInvariant(),
        _ => v
    };

    // Stored value -> CLR value of the given type, as it goes to the client.
    public static object ToClr(object v, SqlType t)
    {
        if (v == null || v is DBNull) return null;
        v = To(v, t);
        switch (t.Kind)
        {
            case K.Bit: return Convert.ToInt64(v) != 0;
            case K.TinyInt: return (byte)Convert.ToInt64(v);
            case K.SmallInt: return (short)Convert.ToInt64(v);
            case K.Int: return (int)Convert.ToInt64(v);
            case K.BigInt: return Convert.ToInt64(v);
            case K.Money: case K.SmallMoney: case K.Decimal:
                return v is long l ? (decimal)l : Math.Round((decimal)Convert.ToDouble(v), t.ExactScale, MidpointRounding.AwayFromZero);
            case K.Real: case K.Float: return Convert.ToDouble(v);
            case K.Time: case K.Date: case K.SmallDateTime: case K.DateTime: case K.DateTime2: return ParseDate((string)v).Value;
            case K.Guid: return System.Guid.Parse((string)v);
        }
        return v;
    }

    static SqlError Fail(object v, SqlType t) => t.IsDate
        ? new SqlError(241, "Conversion failed when converting date and/or time from character string.")
        : new SqlError(245, $"Conversion failed when converting the {(v is string ? "nvarchar" : "")} value '{v}' to data type {t}.");

    // Stored value -> stored value of type t (CAST/CONVERT and assignment); style as CONVERT's third argument.
    public static object To(object v, SqlType t, int style = -1)
    {
        if (v == null || v is DBNull) return null;
        switch (t.Kind)
        {
            case K.Bit:
                if (v is string bs) { bs = bs.Trim(); if (bs.Equals("true", StringComparison.OrdinalIgnoreCase)) return 1L; if (bs.Equals("false", StringComparison.OrdinalIgnoreCase)) return 0L; }
                return ToNumber(v, t) is var n && Convert.ToDouble(n) != 0 ? 1L : 0L;
            case K.TinyInt: case K.SmallInt: case K.Int: case K.BigInt:
                if (v is byte[] bin) { long r = 0; foreach (var b in bin.Length > 8 ? bin[^Math.Min(bin.Length, t.Kind == K.BigInt ? 8 : 4)..] : bin) r = (r << 8) | b; return t.Kind == K.BigInt ? r : (long)(int)r; }
                var num = ToNumber(v, t);
                // Only NaN and magnitudes above about 9.2e18 raise error 8115 here. A value
                // outside the tinyint, smallint or int range is not checked, where SQL Server
                // raises the arithmetic overflow error.
                if (num is double dd) { if (double.IsNaN(dd) || Math.Abs(dd) > 9.2e18) throw new SqlError(8115, $"Arithmetic overflow error converting expression to data type {t}."); return (long)Math.Truncate(dd); }
                return num;
            case K.Money: case K.SmallMoney: case K.Decimal:
                // Money and decimal values are rounded in double arithmetic, so they lose
                // precision past about 15 significant digits, unlike SQL Server's exact decimals
                // of up to 38 digits.
                return Math.Round(Convert.ToDouble(ToNumber(v, t)), t.ExactScale, MidpointRounding.AwayFromZero);
            case K.Real: case K.Float: return Convert.ToDouble(ToNumber(v, t));
            case K.Date: case K.SmallDateTime: case K.DateTime: case K.DateTime2: case K.Time:
                {
                    // Here a number becomes days after 1900-01-01 for every date type. SQL Server
                    // allows that only for datetime and smalldatetime, and gives error 529 for
                    // date, time and datetime2.
                    DateTime? d = v switch { string s => ParseDate(s), long l => Base1900.AddDays(l), double x => Base1900.AddDays(x), _ => null };
                    if (d == null) throw Fail(v, t);
                    var dv = d.Value;
                    if (t.Kind == K.Date) dv = dv.Date;
                    if (t.Kind == K.SmallDateTime) dv = new DateTime(dv.Year, dv.Month, dv.Day, dv.Hour, dv.Minute, 0).AddMinutes(dv.Second >= 30 ? 1 : 0);
                    return Fmt(dv);
                }
            case K.Binary: case K.VarBinary: case K.Image:
                {
                    // A string always becomes its UTF-16 bytes here, so 'a' gives 0x6100. SQL
                    // Server converts varchar data one byte per character, giving 0x61.
                    byte[] b = v switch
                    {
                        byte[] x => x,
                        long l => t.Kind == K.Binary || l != (int)l ? BitConverter.GetBytes(l).Reverse().ToArray() : BitConverter.GetBytes((int)l).Reverse().ToArray(),
                        string s => Encoding.Unicode.GetBytes(s),
                        _ => throw Fail(v, t)
                    };
                    if (t.Kind == K.Binary && t.Len > 0 && b.Length < t.Len) b = new byte[t.Len - b.Length].Concat(b).ToArray();
                    if (t.Len > 0 && b.Length > t.Len) b = b[..t.Len];
                    return b;
                }
            case K.Guid:
                if (v is byte[] gb && gb.Length == 16) return new Guid(gb).ToString().ToUpperInvariant();
                return System.Guid.TryParse(v.ToString(), out var g) ? g.ToString().ToUpperInvariant() : throw new SqlError(8169, "Conversion failed when converting from a character string to uniqueidentifier.");
            case K.Null: return v;
        }
        // string targets
        string str = v switch
        {
            string s => s,
            byte[] b => t.Kind is K.NChar or K.NVarChar or K.NText ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b),
            double d => FormatDouble(d, style),
            long l => l.ToString(Inv),
            _ => v.ToString()
        };
        if (v is string ds && style >= 0 && ParseDateStrict(ds) is DateTime dt) str = FormatDate(dt, style);
        if (t.Len > 0 && str.Length > t.Len) str = str[..t.Len];
        if (t.Kind is K.Char or K.NChar && t.Len > 0) str = str.PadRight(t.Len);
        return str;
    }

    // The value as a long or double; strings are parsed as SQL Server does for numbers.
    public static object ToNumber(object v, SqlType t)
    {
        switch (v)
        {
            case long or double: return v;
            case string s:
                s = s.Trim();
                // An empty string gives 0 for decimal as well, where SQL Server raises error 8114.
                if (s == "") return t.IsInteger ? 0L : 0.0;
                if (t.IsInteger && long.TryParse(s, NumberStyles.AllowLeadingSign, Inv, out var l)) return l;
                if (!t.IsInteger && double.TryParse(s.TrimStart('$'), NumberStyles.Float | NumberStyles.AllowThousands, Inv, out var d)) return d;
                throw new SqlError(t.IsInteger ? 245 : 8114, t.IsInteger
                    ? $"Conversion failed when converting the nvarchar value '{s}' to data type {t}."
                    : $"Error converting data type nvarchar to {(t.Kind == K.Money ? "money" : t.IsExact ? "numeric" : "float")}.");
            case byte[] b: { long r = 0; foreach (var x in b.TakeLast(8)) r = (r << 8) | x; return r; }
        }
        throw new SqlError(529, $"Explicit conversion to data type {t} is not allowed.");
    }

    /// <summary>
    /// style is ignored here. In SQL Server's CONVERT, style 1 gives float in scientific notation
    /// with 8 digits and style 2 with 16.
    /// </summary>
    public static string FormatDouble(double d, int style)
    {
        if (d == Math.Floor(d) && Math.Abs(d) < 1e15) return d.ToString("0", Inv);
        var s = d.ToString("G6", Inv);
        return s.Contains('E') ? d.ToString("0.#####e+000", Inv) : s;
    }

    public static string FormatDate(DateTime d, int style) => style switch
    {
        1 => d.ToString("MM/dd/yy", Inv), 101 => d.ToString("MM/dd/yyyy", Inv),
        2 => d.ToString("yy.MM.dd", Inv), 102 => d.ToString("yyyy.MM.dd", Inv),
        3 => d.ToString("dd/MM/yy", Inv), 103 => d.ToString("dd/MM/yyyy", Inv),
        10 => d.ToString("MM-dd-yy", Inv), 110 => d.ToString("MM-dd-yyyy", Inv),
        12 => d.ToString("yyMMdd", Inv), 112 => d.ToString("yyyyMMdd", Inv),
        8 or 108 => d.ToString("HH:mm:ss", Inv),
        20 or 120 => d.ToString("yyyy-MM-dd HH:mm:ss", Inv),
        21 or 121 => d.ToString(DateFmt, Inv),
        126 => d.ToString("yyyy-MM-ddTHH:mm:ss.fff", Inv),
        _ => d.ToString("MMM ", Inv) + d.Day.ToString(Inv).PadLeft(2) + d.ToString(" yyyy ", Inv) + d.ToString("h:mmtt", Inv).PadLeft(7)
    };

    static readonly string[] DateFormats =
    {
        DateFmt, "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.FFFFFFF",
        "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyyMMdd", "yyyyMMdd HH:mm:ss", "yyyy/M/d", "yyyy/M/d H:mm:ss",
        "M/d/yyyy", "M/d/yyyy H:mm", "M/d/yyyy H:mm:ss", "M/d/yyyy h:mm tt", "M/d/yyyy h:mm:ss tt", "M/d/yyyy H:mm:ss.FFF",
        "M-d-yyyy", "M-d-yyyy H:mm:ss", "M.d.yyyy", "M/d/yy", "M-d-yy", "MMM d yyyy", "MMM d yyyy h:mmtt", "MMMM d yyyy",
        "MMM d, yyyy", "MMMM d, yyyy", "d MMM yyyy", "H:mm:ss", "H:mm", "h:mm tt", "HH:mm:ss.FFFFFFF"
    };

    public static DateTime? ParseDateStrict(string s)
    {
        s = System.Text.RegularExpressions.Regex.Replace(s.Trim(), @"\s+", " ");
        if (s.Length < 4) return null;
        if (DateTime.TryParseExact(s, DateFormats, Inv, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.NoCurrentDateDefault, out var d))
            return d.Year == 1 && d.Month == 1 && d.Day == 1 && s.Contains(':') && !s.Contains('-') && !s.Contains('/') ? Base1900 + d.TimeOfDay : d;
        return null;
    }

    public static DateTime? ParseDate(string s) => ParseDateStrict(s)
        ?? (DateTime.TryParse(s, Inv, DateTimeStyles.AllowWhiteSpaces, out var d) ? d : null);

    /// <summary>
    /// '.', '-', '+' and '$' give false here, while SQL Server's ISNUMERIC returns 1 for each of
    /// them.
    /// </summary>
    public static bool IsNumeric(object v) => v switch
    {
        null or DBNull => false,
        long or double => true,
        string s => s.Trim() is var t && t.Length > 0 && t != "." && t != "-" && t != "+" && t != "$" &&
            double.TryParse(t.TrimStart('$'), NumberStyles.Float | NumberStyles.AllowThousands, Inv, out _),
        _ => false
    };

    // Money and decimal values go to TDS as unscaled integers.
    public static BigInteger Unscaled(decimal d, int scale)
    {
        d = Math.Round(d, scale, MidpointRounding.AwayFromZero);
        var bits = decimal.GetBits(d);
        var mag = new BigInteger((uint)bits[0]) | (new BigInteger((uint)bits[1]) << 32) | (new BigInteger((uint)bits[2]) << 64);
        int sc = (bits[3] >> 16) & 0xFF;
        mag = sc < scale ? mag * BigInteger.Pow(10, scale - sc) : mag / BigInteger.Pow(10, sc - scale);
        return bits[3] < 0 ? -mag : mag;
    }
}
