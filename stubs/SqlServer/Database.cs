// Stand-in for SQL Server (for the Sk1 program's tests and examples).
// This file: the Sk1 database kept in one SQLite file - the catalog of declared SQL Server column
// types, stored procedures, and the per-transaction undo log that lets each client connection
// commit or roll back its own changes while all connections share one SQLite connection.
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using static SqlServerStandIn.Translator;

namespace SqlServerStandIn;

public sealed class Table
{
    public string Name; public List<Column> Cols = new();
    public Column Identity => Cols.FirstOrDefault(c => c.Identity);
    public Column Col(string n) => Cols.FirstOrDefault(c => c.Name.Equals(n, StringComparison.OrdinalIgnoreCase));
}

public sealed class Database
{
    public const string Name = "Sk1";
    public readonly object Lock = new();
    public readonly SqliteConnection Conn;
    public readonly string Folder;
    public Session Current;          // the session running under Lock
    public bool Replaying;           // true while an undo log is applied
    public long UndoSeq, NextTx = 1;
    readonly Dictionary<string, Table> tables = new(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<string, ProcedureStatementBody> procs = new(StringComparer.OrdinalIgnoreCase);

    public Database(string folder)
    {
        Folder = folder;
        Directory.CreateDirectory(folder);
        Conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Path.Combine(folder, "Sk1.sqlite"), Pooling = false }.ToString());
        Conn.Open();
        Functions.Register(this);
        // With synchronous=OFF, SQLite returns from a commit before the data is on disk. An
        // operating-system crash or power loss can then lose committed changes, which SQL Server
        // keeps once a commit has returned.
        Exec("PRAGMA journal_mode=WAL; PRAGMA synchronous=OFF; PRAGMA trusted_schema=ON;");
        Exec("CREATE TABLE IF NOT EXISTS _tsql_cols (tbl TEXT, ord INTEGER, name TEXT, type TEXT, ident INTEGER, pk INTEGER, nullable INTEGER, dflt TEXT)");
        Exec("CREATE TABLE IF NOT EXISTS _tsql_procs (name TEXT PRIMARY KEY COLLATE NOCASE, body TEXT)");
        Reload();
        Rollback(null, 0); // transactions left open by an earlier run are rolled back, as recovery would
    }

    // (Re)reads the catalog of tables and procedures from the SQLite file.
    public void Reload()
    {
        tables.Clear(); procs.Clear();
        foreach (var r in Rows("SELECT tbl, name, type, ident, pk, nullable, dflt FROM _tsql_cols ORDER BY tbl, ord"))
        {
            string tn = (string)r[0];
            if (!tables.TryGetValue(tn, out var t)) tables[tn] = t = new Table { Name = tn };
            t.Cols.Add(new Column { Name = (string)r[1], Type = TypeOf((string)r[2]), Identity = (long)r[3] != 0, Key = (long)r[4] != 0, Nullable = (long)r[5] != 0, BaseTable = tn, BaseColumn = (string)r[1], Default = r[6] as string });
        }
        foreach (var r in Rows("SELECT name, body FROM _tsql_procs")) procs[(string)r[0]] = ParseProc((string)r[1]);
    }

    static readonly Dictionary<string, SqlType> typeCache = new();
    public static SqlType TypeOf(string s)
    {
        lock (typeCache)
        {
            if (typeCache.TryGetValue(s, out var t)) return t;
            var m = System.Text.RegularExpressions.Regex.Match(s, @"^(\w+)(?:\((\w+)(?:,(\d+))?\))?$");
            var args = new List<string>();
            if (m.Groups[2].Success) args.Add(m.Groups[2].Value);
            if (m.Groups[3].Success) args.Add(m.Groups[3].Value);
            return typeCache[s] = SqlType.Parse(m.Groups[1].Value, args);
        }
    }

    // ---------- SQLite access ----------
    SqliteCommand Cmd(string sql, Dictionary<string, object> ps)
    {
        var c = Conn.CreateCommand(); c.CommandText = sql;
        if (ps != null) foreach (var (k, v) in ps) c.Parameters.AddWithValue(k, v ?? DBNull.Value);
        return c;
    }

    public int Exec(string sql, Dictionary<string, object> ps = null) { using var c = Cmd(sql, ps); return c.ExecuteNonQuery(); }

    public List<object[]> Rows(string sql, Dictionary<string, object> ps = null)
    {
        using var c = Cmd(sql, ps); using var r = c.ExecuteReader();
        var rows = new List<object[]>();
        while (r.Read()) { var v = new object[r.FieldCount]; for (int i = 0; i < v.Length; i++) v[i] = r.IsDBNull(i) ? null : r.GetValue(i); rows.Add(v); }
        return rows;
    }

    public object Scalar(string sql, Dictionary<string, object> ps = null) => Rows(sql, ps) is var r && r.Count > 0 ? r[0][0] : null;

    // Runs the action as one unit: all of it or none of it.
    public void Atomic(Action a)
    {
        Exec("SAVEPOINT stmt");
        try { a(); Exec("RELEASE stmt"); }
        catch { Exec("ROLLBACK TO stmt"); Exec("RELEASE stmt"); throw; }
    }

    // ---------- catalog ----------
    public Table Find(string name) => tables.GetValueOrDefault(name);
    public IEnumerable<Table> Tables => tables.Values;

    public void CreateTable(Table t, string ddl, long seed)
    {
        Atomic(() =>
        {
            Exec(ddl);
            for (int i = 0; i < t.Cols.Count; i++)
            {
                var c = t.Cols[i];
                Exec("INSERT INTO _tsql_cols VALUES (@t, @o, @n, @ty, @i, @k, @nl, @d)", new()
                { ["@t"] = t.Name, ["@o"] = (long)i, ["@n"] = c.Name, ["@ty"] = c.Type.ToString(), ["@i"] = c.Identity ? 1L : 0L, ["@k"] = c.Key ? 1L : 0L, ["@nl"] = c.Nullable ? 1L : 0L, ["@d"] = c.Default });
            }
            if (t.Identity != null && seed != 1) Exec("INSERT INTO sqlite_sequence (name, seq) VALUES (@t, @s)", new() { ["@t"] = t.Name, ["@s"] = seed - 1 });
            InstallUndo(t);
        });
        tables[t.Name] = t;
    }

    public void AddColumn(Table t, Column c, string def)
    {
        Atomic(() =>
        {
            Exec($"ALTER TABLE {Q(t.Name)} ADD COLUMN {def}");
            Exec("INSERT INTO _tsql_cols VALUES (@t, @o, @n, @ty, 0, 0, @nl, @d)", new()
            { ["@t"] = t.Name, ["@o"] = (long)t.Cols.Count, ["@n"] = c.Name, ["@ty"] = c.Type.ToString(), ["@nl"] = c.Nullable ? 1L : 0L, ["@d"] = c.Default });
            t.Cols.Add(c);
            InstallUndo(t);
        });
    }

    public void SetDefault(Table t, Column c, string sql)
    {
        c.Default = sql;
        Exec("UPDATE _tsql_cols SET dflt = @d WHERE tbl = @t AND name = @n", new() { ["@d"] = sql, ["@t"] = t.Name, ["@n"] = c.Name });
    }

    public void DropTable(Table t)
    {
        Exec($"DROP TABLE {Q(t.Name)}; DROP TABLE IF EXISTS {Q("_undo_" + t.Name)}");
        Exec("DELETE FROM _tsql_cols WHERE tbl = @t", new() { ["@t"] = t.Name });
        tables.Remove(t.Name);
    }

    public ProcedureStatementBody Proc(string name) => procs.GetValueOrDefault(name);
    public IEnumerable<string> ProcNames => procs.Keys;

    public void SaveProc(string name, string text, bool replace)
    {
        if (!replace && procs.ContainsKey(name)) throw new SqlError(2714, $"There is already an object named '{name}' in the database.");
        procs[name] = ParseProc(text);
        Exec("INSERT OR REPLACE INTO _tsql_procs VALUES (@n, @b)", new() { ["@n"] = name, ["@b"] = text });
    }

    public void DropProc(string name)
    {
        procs.Remove(name);
        Exec("DELETE FROM _tsql_procs WHERE name = @n", new() { ["@n"] = name });
    }

    static ProcedureStatementBody ParseProc(string text)
    {
        var script = (TSqlScript)new TSql170Parser(true).Parse(new StringReader(text), out var errs);
        if (errs.Count > 0) throw new SqlError(102, errs[0].Message);
        return script.Batches.SelectMany(b => b.Statements).OfType<ProcedureStatementBody>().First();
    }

    /// <summary>
    /// SQL Server's OBJECT_ID gives each object a fixed id. Here the id is 1000 plus a table's
    /// place among the table names in case-insensitive order, or 100000 plus a procedure's place,
    /// so ids shift when an earlier-named table or procedure is created or dropped. Schema and
    /// database prefixes are ignored, and names that are neither tables nor procedures give null.
    /// </summary>
    public object ObjectId(string name)
    {
        name = name.Split('.')[^1].Trim('[', ']');
        int i = tables.Keys.OrderBy(k => k, StringComparer.OrdinalIgnoreCase).ToList().FindIndex(k => k.Equals(name, StringComparison.OrdinalIgnoreCase));
        if (i >= 0) return 1000L + i;
        i = procs.Keys.OrderBy(k => k, StringComparer.OrdinalIgnoreCase).ToList().FindIndex(k => k.Equals(name, StringComparison.OrdinalIgnoreCase));
        return i >= 0 ? 100000L + i : null;
    }

    // ---------- undo log ----------
    // Each table T has a shadow table _undo_T and triggers that, while the running session has an open
    // transaction (cur_tx() not null), record how to undo every insert, update and delete.
    void InstallUndo(Table t)
    {
        string u = Q("_undo_" + t.Name), tn = Q(t.Name);
        var cols = t.Cols.Select(c => Q(c.Name)).ToList();
        string list = string.Join(", ", cols), olds = string.Join(", ", cols.Select(c => "OLD." + c));
        string head = $"(_tx, _seq, _op, _rid{(cols.Count > 0 ? ", " + list : "")})";
        Exec($"DROP TABLE IF EXISTS {u}; CREATE TABLE {u} (_tx INTEGER, _seq INTEGER, _op TEXT, _rid INTEGER{string.Concat(cols.Select(c => ", " + c))})");
        foreach (var (op, ev, vals) in new[] { ("I", "INSERT", "NEW.rowid"), ("D", "DELETE", "OLD.rowid, " + olds), ("U", "UPDATE", "OLD.rowid, " + olds) })
        {
            string trg = Q($"_u{op}_{t.Name}");
            string target = op == "I" ? "(_tx, _seq, _op, _rid)" : head;
            Exec($"DROP TRIGGER IF EXISTS {trg}; CREATE TRIGGER {trg} AFTER {ev} ON {tn} WHEN cur_tx() IS NOT NULL BEGIN " +
                 $"INSERT INTO {u} {target} VALUES (cur_tx(), undo_seq({Str(t.Name)}), '{op}', {vals}); END");
        }
    }

    public void Commit(Session s)
    {
        foreach (var tn in s.UndoTables) if (tables.ContainsKey(tn)) Exec($"DELETE FROM {Q("_undo_" + tn)} WHERE _tx = @x", new() { ["@x"] = s.TxId });
        s.UndoTables.Clear();
    }

    // Undoes the changes of the session's transaction made after the given sequence number (all of them for 0).
    // With no session, undoes every transaction found in the log.
    public void Rollback(Session s, long after)
    {
        var names = s == null ? tables.Keys.ToList() : s.UndoTables.Where(tables.ContainsKey).ToList();
        var ps = new Dictionary<string, object> { ["@x"] = s?.TxId ?? 0L, ["@a"] = after };
        string cond = s == null ? "1" : "_tx = @x AND _seq > @a";
        var log = new List<(long Seq, Table T, string Op, long Rid, object[] Vals)>();
        foreach (var tn in names)
            foreach (var r in Rows($"SELECT * FROM {Q("_undo_" + tn)} WHERE {cond}", ps))
                log.Add(((long)r[1], tables[tn], (string)r[2], (long)r[3], r[4..]));
        if (log.Count == 0) return;
        Replaying = true;
        try
        {
            Atomic(() =>
            {
                foreach (var (_, t, op, rid, vals) in log.OrderByDescending(l => l.Seq))
                {
                    var p = new Dictionary<string, object> { ["@rid"] = rid };
                    for (int i = 0; i < t.Cols.Count && i < vals.Length; i++) p["@c" + i] = vals[i];
                    var cs = t.Cols.Take(vals.Length).Select((c, i) => (Q(c.Name), "@c" + i)).ToList();
                    if (op == "I") Exec($"DELETE FROM {Q(t.Name)} WHERE rowid = @rid", p);
                    else if (op == "D")
                    {
                        string rc = t.Identity == null ? "rowid, " : "", rv = t.Identity == null ? "@rid, " : "";
                        Exec($"INSERT INTO {Q(t.Name)} ({rc}{string.Join(", ", cs.Select(c => c.Item1))}) VALUES ({rv}{string.Join(", ", cs.Select(c => c.Item2))})", p);
                    }
                    else Exec($"UPDATE {Q(t.Name)} SET {string.Join(", ", cs.Select(c => c.Item1 + " = " + c.Item2))} WHERE rowid = @rid", p);
                }
                foreach (var tn in names) Exec($"DELETE FROM {Q("_undo_" + tn)} WHERE {cond}", ps);
            });
        }
        finally { Replaying = false; }
    }
}
