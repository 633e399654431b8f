// Stand-in for SQL Server (for the Sk1 program's tests and examples).
// This file: the SQLite functions and collation behind the translated T-SQL - the CI collation
// (case-insensitive, trailing spaces ignored), tf(name, ...) for the T-SQL built-ins SQLite lacks
// (CONVERT, DATEADD, DATEDIFF, CHARINDEX, LIKE with [..] sets...), and the undo-log hooks.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn;

public static class Functions
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly Dictionary<string, Regex> likeCache = new();
    public static SqlError Pending; // an error raised inside a SQLite function, reported in place of SQLite's

    /// <summary>
    /// Compares ordinally, ignoring case and trailing spaces; SQL Server's CI collations compare
    /// linguistically, so strings with accented letters or punctuation can sort differently here.
    /// </summary>
    public static int CompareCI(string a, string b) => string.Compare(a.TrimEnd(' '), b.TrimEnd(' '), StringComparison.OrdinalIgnoreCase);

    // Case-sensitive (the _CS_AS collations): ordered as CI, then lower case before upper case.
    public static int CompareCS(string a, string b)
    {
        int r = CompareCI(a, b);
        if (r != 0) return r;
        for (int i = 0; i < Math.Min(a.Length, b.Length); i++)
            if (a[i] != b[i]) return char.IsLower(a[i]) ? -1 : 1;
        return 0;
    }

    public static void Register(Database db)
    {
        var c = db.Conn;
        c.CreateCollation("CI", CompareCI);
        c.CreateCollation("CS", CompareCS);
        c.CreateFunction("cur_tx", (object[] _) => db.Current != null && db.Current.TranCount > 0 && !db.Replaying ? db.Current.TxId : (object)DBNull.Value, false);
        c.CreateFunction("undo_seq", (object[] a) => { db.Current?.UndoTables.Add((string)a[0]); return ++db.UndoSeq; }, false);
        c.CreateFunction("tf", (object[] a) =>
        {
            try { return Call(db, a) ?? DBNull.Value; }
            catch (SqlError e) { Pending = e; throw; }
        }, false);
    }

    static string S(object v) => v switch { null => null, string s => s, _ => (string)Conv.To(v, SqlType.NVarCharMax) };
    static long L(object v) => v == null ? 0 : Convert.ToInt64(v is string s ? Conv.ToNumber(s, SqlType.BigInt) : v is double d ? Math.Truncate(d) : v);
    static DateTime D(object v) => v switch
    {
        string s => Conv.ParseDate(s) ?? throw new SqlError(241, "Conversion failed when converting date and/or time from character string."),
        long l => new DateTime(1900, 1, 1).AddDays(l),
        double d => new DateTime(1900, 1, 1).AddDays(d),
        _ => throw new SqlError(241, "Conversion failed when converting date and/or time from character string.")
    };

    static string DatePart(string p) => p.ToLowerInvariant() switch
    {
        "year" or "yy" or "yyyy" => "year", "quarter" or "qq" or "q" => "quarter", "month" or "mm" or "m" => "month",
        "dayofyear" or "dy" or "y" => "dayofyear", "day" or "dd" or "d" => "day", "week" or "wk" or "ww" => "week",
        "weekday" or "dw" => "weekday", "hour" or "hh" => "hour", "minute" or "mi" or "n" => "minute",
        "second" or "ss" or "s" => "second", "millisecond" or "ms" => "millisecond",
        _ => throw new SqlError(155, $"'{p}' is not a recognized datepart option.")
    };

    static object Call(Database db, object[] raw)
    {
        var a = raw.Select(x => x is DBNull ? null : x).ToArray();
        string fn = (string)a[0];
        object A(int i) => i < a.Length ? a[i] : null;
        bool anyNull = a.Skip(1).Any(x => x == null);
        switch (fn)
        {
            case "conv": return Conv.To(A(1), Database.TypeOf((string)a[2]), A(3) == null ? -1 : (int)L(A(3)));
            case "tryconv": try { return Conv.To(A(1), Database.TypeOf((string)a[2]), A(3) == null ? -1 : (int)L(A(3))); } catch (SqlError) { return null; }
            case "div":
                {
                    if (anyNull) return null;
                    if (a[2] is long z && z == 0 || a[2] is double dz && dz == 0) throw new SqlError(8134, "Divide by zero error encountered.");
                    if (a[1] is long x && a[2] is long y) return x / y;
                    return Convert.ToDouble(a[1] is string s1 ? Conv.ToNumber(s1, SqlType.Float) : a[1]) / Convert.ToDouble(a[2] is string s2 ? Conv.ToNumber(s2, SqlType.Float) : a[2]);
                }
            case "getdate": return Conv.Fmt(DateTime.Now);
            case "getutcdate": return Conv.Fmt(DateTime.UtcNow);
            case "newid": return Guid.NewGuid().ToString().ToUpperInvariant();
            // Any seed argument is ignored, so RAND(seed) is not repeatable here, unlike SQL
            // Server, where the same seed gives the same value.
            case "rand": return Random.Shared.NextDouble();
            case "pi": return Math.PI;
            case "serverproperty":
                return S(A(1))?.ToLowerInvariant() switch
                {
                    "machinename" or "servername" or "computernamephysicalnetbios" => Environment.MachineName,
                    "productversion" => "16.0.1000.6", "productlevel" => "RTM", "edition" => "Developer Edition (64-bit)",
                    "engineedition" => "3", "collation" => "SQL_Latin1_General_CP1_CI_AS", "isintegratedsecurityonly" => "0",
                    _ => null
                };
            case "objectid": return A(1) == null ? null : db.ObjectId(S(A(1)));
            case "identcurrent":
                return db.Find(S(A(1)).Split('.')[^1].Trim('[', ']')) is Table it && it.Identity != null
                    ? db.Scalar("SELECT seq FROM sqlite_sequence WHERE name = @n", new() { ["@n"] = it.Name }) : null;
            case "concat": return string.Concat(a.Skip(1).Select(S));
            // Matching is always case-insensitive in this stub; SQL Server's LIKE follows the
            // collation, so a case-sensitive column matches case-sensitively there.
            case "like": return a[1] == null || a[2] == null ? null : Like(S(a[2]), S(A(3))).IsMatch(S(a[1])) ? 1L : 0L;
            case "isnumeric": return Conv.IsNumeric(A(1)) ? 1L : 0L;
            case "isdate": return A(1) is string ds && ds.Trim().Length >= 6 && Conv.ParseDate(ds) is DateTime dd && dd.Year >= 1753 ? 1L : 0L;
        }
        if (anyNull && fn != "charindex" && fn != "round" && fn != "str") return null;
        switch (fn)
        {
            // A negative length gives an empty string here, while SQL Server's RIGHT raises an
            // invalid-length error.
            case "right": { var s = S(a[1]); int n = (int)L(a[2]); return n >= s.Length ? s : s[^Math.Max(0, n)..]; }
            case "len": return (long)S(a[1]).TrimEnd(' ').Length;
            // Counts two bytes per character for every string and eight bytes for every integer,
            // whereas SQL Server gives one byte per character for varchar and four bytes for int.
            case "datalength": return a[1] switch { byte[] b => (long)b.Length, string s => (long)s.Length * 2, long => 8L, double => 8L, _ => 0L };
            case "upper": return S(a[1]).ToUpperInvariant();
            case "lower": return S(a[1]).ToLowerInvariant();
            case "ltrim": return S(a[1]).TrimStart(' ');
            case "rtrim": return S(a[1]).TrimEnd(' ');
            case "trim": return S(a[1]).Trim(' ');
            case "reverse": return new string(S(a[1]).Reverse().ToArray());
            case "replace":
                {
                    string s = S(a[1]), f = S(a[2]);
                    return f == "" ? s : Regex.Replace(s, Regex.Escape(f), S(a[3]).Replace("$", "$$"), RegexOptions.IgnoreCase);
                }
            case "charindex":
                {
                    if (a[1] == null || a[2] == null) return null;
                    int start = Math.Max(1, A(3) == null ? 1 : (int)L(a[3])) - 1; string s = S(a[2]);
                    return start > s.Length ? 0L : (long)(s.IndexOf(S(a[1]), start, StringComparison.OrdinalIgnoreCase) + 1);
                }
            // The pattern's leading and trailing % are stripped and the match is unanchored, so a
            // pattern without % finds a substring here, while SQL Server's PATINDEX then needs the
            // whole string to match.
            case "patindex": { var re = Like(S(a[1]).Trim('%'), null); var m = Regex.Match(S(a[2]), re.ToString()[1..^1], re.Options); return m.Success ? (long)(m.Index + 1) : 0L; }
            case "replicate": { long n = L(a[2]); return n < 0 ? null : new StringBuilder().Insert(0, S(a[1]), (int)n).ToString(); }
            // A negative count gives an empty string here; SQL Server's SPACE returns NULL for it.
            case "space": return new string(' ', (int)Math.Max(0, L(a[1])));
            case "stuff":
                {
                    string s = S(a[1]); int st = (int)L(a[2]) - 1, n = (int)L(a[3]);
                    // A start one past the end is accepted and appends, e.g. STUFF('ab', 3, 0,
                    // 'x') gives 'abx'; SQL Server returns NULL when start exceeds the string's
                    // length.
                    if (st < 0 || st > s.Length || n < 0) return null;
                    return s[..st] + S(a[4]) + s[Math.Min(s.Length, st + n)..];
                }
            case "str":
                {
                    if (a[1] == null) return null;
                    int len = A(2) == null ? 10 : (int)L(a[2]), dec = A(3) == null ? 0 : (int)L(a[3]);
                    string r = Math.Round(Convert.ToDouble(a[1]), dec, MidpointRounding.AwayFromZero).ToString("F" + dec, Inv);
                    return r.Length > len ? new string('*', len) : r.PadLeft(len);
                }
            case "round":
                {
                    if (a[1] == null || a[2] == null) return null;
                    int n = (int)L(a[2]); bool trunc = A(3) != null && L(a[3]) != 0;
                    decimal v = a[1] is long l0 ? l0 : (decimal)Convert.ToDouble(a[1]);
                    decimal f = (decimal)Math.Pow(10, n);
                    decimal r = n >= 0 ? (trunc ? Math.Truncate(v * f) / f : Math.Round(v, Math.Min(n, 28), MidpointRounding.AwayFromZero))
                        : (trunc ? Math.Truncate(v * f) : Math.Round(v * f, MidpointRounding.AwayFromZero)) / f;
                    return a[1] is long ? (object)(long)r : (double)r;
                }
            case "floor": return a[1] is long ? a[1] : Math.Floor(Convert.ToDouble(a[1]));
            case "ceiling": return a[1] is long ? a[1] : Math.Ceiling(Convert.ToDouble(a[1]));
            case "power": { double r = Math.Pow(Convert.ToDouble(a[1]), Convert.ToDouble(a[2])); return a[1] is long ? (long)r : r; }
            case "sqrt": return Math.Sqrt(Convert.ToDouble(a[1]));
            case "exp": return Math.Exp(Convert.ToDouble(a[1]));
            // The optional base argument is ignored, so LOG(x, base) gives the natural logarithm,
            // and zero or negative input yields -Infinity or NaN where SQL Server raises an error.
            case "log": return Math.Log(Convert.ToDouble(a[1]));
            case "log10": return Math.Log10(Convert.ToDouble(a[1]));
            // The optional month offset is ignored, unlike SQL Server's EOMONTH, which moves the
            // result that many months.
            case "eomonth": { var d = D(a[1]); return Conv.Fmt(new DateTime(d.Year, d.Month, DateTime.DaysInMonth(d.Year, d.Month))); }
            case "dateadd":
                {
                    var d = D(a[3]); int n = (int)L(a[2]);
                    d = DatePart((string)a[1]) switch
                    {
                        "year" => d.AddYears(n), "quarter" => d.AddMonths(3 * n), "month" => d.AddMonths(n),
                        "week" => d.AddDays(7 * n), "hour" => d.AddHours(n), "minute" => d.AddMinutes(n),
                        "second" => d.AddSeconds(n), "millisecond" => d.AddMilliseconds(n), _ => d.AddDays(n)
                    };
                    return Conv.Fmt(d);
                }
            case "datediff":
                {
                    DateTime x = D(a[2]), y = D(a[3]);
                    return DatePart((string)a[1]) switch
                    {
                        "year" => (long)(y.Year - x.Year),
                        "quarter" => (long)((y.Year - x.Year) * 4 + (y.Month - 1) / 3 - (x.Month - 1) / 3),
                        "month" => (long)((y.Year - x.Year) * 12 + y.Month - x.Month),
                        "week" => (long)((y.Date.AddDays(-(int)y.DayOfWeek) - x.Date.AddDays(-(int)x.DayOfWeek)).Days / 7),
                        "hour" => (long)Math.Floor((Trunc(y, TimeSpan.TicksPerHour) - Trunc(x, TimeSpan.TicksPerHour)).TotalHours),
                        "minute" => (long)Math.Floor((Trunc(y, TimeSpan.TicksPerMinute) - Trunc(x, TimeSpan.TicksPerMinute)).TotalMinutes),
                        "second" => (long)Math.Floor((Trunc(y, TimeSpan.TicksPerSecond) - Trunc(x, TimeSpan.TicksPerSecond)).TotalSeconds),
                        "millisecond" => (long)(y - x).TotalMilliseconds,
                        _ => (long)(y.Date - x.Date).Days
                    };
                }
            case "datepart":
                {
                    var d = D(a[2]);
                    // Weekday and week count from Sunday as though SET DATEFIRST were 7; SQL
                    // Server follows the session's DATEFIRST setting.
                    return DatePart((string)a[1]) switch
                    {
                        "year" => d.Year, "quarter" => (d.Month - 1) / 3 + 1, "month" => d.Month, "dayofyear" => d.DayOfYear,
                        "week" => (d.DayOfYear + (int)new DateTime(d.Year, 1, 1).DayOfWeek - 1) / 7 + 1, "weekday" => (int)d.DayOfWeek + 1,
                        "hour" => d.Hour, "minute" => d.Minute, "second" => d.Second, "millisecond" => d.Millisecond, _ => (long)d.Day
                    } is var v ? Convert.ToInt64(v) : 0L;
                }
            case "datename":
                {
                    var d = D(a[2]);
                    return DatePart((string)a[1]) switch { "month" => d.ToString("MMMM", Inv), "weekday" => d.ToString("dddd", Inv), var p => Call(db, new object[] { "datepart", p, a[2] }).ToString() };
                }
        }
        throw new SqlError(195, $"'{fn}' is not a recognized built-in function name.");
    }

    static DateTime Trunc(DateTime d, long unit) => new(d.Ticks / unit * unit);

    // T-SQL LIKE pattern (%, _, [set], [^set], ESCAPE) as a case-insensitive regular expression.
    static Regex Like(string pattern, string escape)
    {
        string key = pattern + "\u0001" + escape;
        lock (likeCache)
        {
            if (likeCache.TryGetValue(key, out var re)) return re;
            var sb = new StringBuilder("^");
            for (int i = 0; i < pattern.Length; i++)
            {
                char ch = pattern[i];
                if (escape != null && escape.Length > 0 && ch == escape[0] && i + 1 < pattern.Length) sb.Append(Regex.Escape(pattern[++i].ToString()));
                else if (ch == '%') sb.Append(".*");
                else if (ch == '_') sb.Append('.');
                else if (ch == '[' && pattern.IndexOf(']', i + 1) is int end && end > i)
                {
                    string set = pattern[(i + 1)..end]; bool neg = set.StartsWith('^');
                    if (neg) set = set[1..];
                    sb.Append(neg ? "[^" : "[").Append(Regex.Escape(set).Replace("\\-", "-").Replace("]", "\\]")).Append(']');
                    i = end;
                }
                else sb.Append(Regex.Escape(ch.ToString()));
            }
            return likeCache[key] = new Regex(sb.Append('$').ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);
        }
    }
}
