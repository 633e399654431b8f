// Stand-in for SQL Server (for the Sk1 program's tests and examples).
// This file: the statements a session runs - SELECT (results sent as COLMETADATA/ROW/DONE),
// INSERT, UPDATE and DELETE (also with FROM ... JOIN), CREATE TABLE, EXEC of stored procedures
// and system procedures, SqlBulkCopy's sp_tablecollations, BACKUP DATABASE and RESTORE.
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using static SqlServerStandIn.Translator;

namespace SqlServerStandIn;

public sealed partial class Session
{
    void Select(SelectStatement sel)
    {
        // Unlike SQL Server, SELECT INTO and WITH common table expressions are refused here
        // instead of creating a table or running the query.
        if (sel.Into != null) throw Unsupported(sel.Into);
        if (sel.WithCtesAndXmlNamespaces != null) throw Unsupported(sel.WithCtesAndXmlNamespaces);
        var tr = new Translator(this) { Browse = Browse };
        var q = tr.Query(sel.QueryExpression, null, top: true);
        foreach (var (v, _) in q.Assign) if (Var(v) == null) throw new SqlError(137, $"Must declare the scalar variable \"{v}\".");
        var rows = Db.Rows(q.Sql, tr.Params);
        if (q.Assign.Count > 0)
        {
            if (rows.Count > 0) foreach (var (v, i) in q.Assign) Var(v).Value = Conv.To(rows[^1][i], Var(v).Type);
            Done(0xC1, rows.Count);
            return;
        }
        Send(q.Cols, rows);
    }

    void Send(List<Column> cols, List<object[]> rows)
    {
        // A column typed as NULL takes its type from the first non-null value in the rows, or int
        // if there is none, whereas SQL Server types result columns from their expressions.
        for (int i = 0; i < cols.Count; i++)
            if (cols[i].Type.Kind == K.Null)
                cols[i].Type = rows.Select(r => r[i]).FirstOrDefault(v => v != null) switch
                {
                    long l => l == (int)l ? SqlType.Int : SqlType.BigInt, double => SqlType.Float, byte[] => SqlType.VarBinaryMax,
                    string s => s.Length > 4000 ? SqlType.NVarCharMax : SqlType.NVarChar, _ => SqlType.Int
                };
        w.ColMetadata(cols, Browse);
        if (!FmtOnly) foreach (var r in rows) w.Row(cols, cols.Select((c, i) => Conv.ToClr(r[i], c.Type)).ToArray());
        Done(0xC1, FmtOnly ? 0 : rows.Count);
    }

    Table Target(Translator tr, TableReference t) =>
        t is NamedTableReference n ? tr.TableOf(n.SchemaObject) : throw Unsupported(t);

    void Insert(InsertSpecification spec)
    {
        // OUTPUT and TOP on INSERT are refused here, while SQL Server supports both.
        if (spec.OutputClause != null || spec.OutputIntoClause != null || spec.TopRowFilter != null) throw Unsupported(spec);
        var tr = new Translator(this);
        var t = Target(tr, spec.Target);
        var cols = spec.Columns.Count == 0 ? t.Cols.Where(c => !c.Identity).ToList()
            : spec.Columns.Select(c => t.Col(c.MultiPartIdentifier.Identifiers[^1].Value) ?? throw new SqlError(207, $"Invalid column name '{c.MultiPartIdentifier.Identifiers[^1].Value}'.")).ToList();
        if (t.Identity != null && cols.Contains(t.Identity) && !t.Name.Equals(identityInsert, StringComparison.OrdinalIgnoreCase))
            throw new SqlError(544, $"Cannot insert explicit value for identity column in table '{t.Name}' when IDENTITY_INSERT is set to OFF.");
        // columns left out get their defaults here (defaults may have been added after the table was made)
        var extra = t.Cols.Where(c => !cols.Contains(c) && c.Default != null && !c.Identity).ToList();
        string head = $"INSERT INTO {Q(t.Name)} ({string.Join(", ", cols.Concat(extra).Select(c => Q(c.Name)))})", sql;
        string defaults = string.Concat(extra.Select(c => ", " + c.Default));
        switch (spec.InsertSource)
        {
            case ValuesInsertSource vs when vs.IsDefaultValues:
                sql = extra.Count == 0 ? $"INSERT INTO {Q(t.Name)} DEFAULT VALUES" : $"{head} VALUES ({defaults[2..]})"; break;
            case ValuesInsertSource vs:
                sql = head + " VALUES " + string.Join(", ", vs.RowValues.Select(rv =>
                {
                    if (rv.ColumnValues.Count != cols.Count)
                        throw new SqlError(110, "There are fewer columns in the INSERT statement than values specified in the VALUES clause. The number of values in the VALUES clause must match the number of columns specified in the INSERT statement.");
                    return "(" + string.Join(", ", rv.ColumnValues.Select((v, i) => v is DefaultLiteral ? cols[i].Default ?? "NULL" : tr.Assign(tr.Expr(v, null), cols[i].Type).S)) + defaults + ")";
                }));
                break;
            case SelectInsertSource ss:
                {
                    var q = tr.Query(ss.Select, null);
                    if (q.Cols.Count != cols.Count) throw new SqlError(120, "The select list for the INSERT statement contains a different number of items than the insert list. The number of SELECT values must match the number of INSERT columns.");
                    sql = $"WITH _q({string.Join(", ", cols.Select((c, i) => "c" + i))}) AS ({q.Sql}) {head} SELECT " +
                          string.Join(", ", cols.Select((c, i) => tr.Assign(new E("c" + i, q.Cols[i].Type), c.Type).S)) + defaults + " FROM _q";
                    break;
                }
            default: throw Unsupported(spec.InsertSource);
        }
        int n = Db.Exec(sql, tr.Params);
        if (n > 0 && t.Identity != null) Identity = Db.Scalar("SELECT last_insert_rowid()");
        Done(0xC3, n);
    }

    // The table an UPDATE or DELETE with a FROM clause changes: an alias or table named in FROM, or else joined in.
    static Src FindTarget(Translator tr, NamedTableReference nt, Scope sc, ref string from)
    {
        string name = nt.SchemaObject.BaseIdentifier.Value;
        var src = sc.Srcs.FirstOrDefault(s => s.Alias.Equals(name, StringComparison.OrdinalIgnoreCase));
        if (src == null && sc.Srcs.Where(s => s.Table?.Name.Equals(name, StringComparison.OrdinalIgnoreCase) == true).ToList() is { Count: 1 } one) src = one[0];
        if (src == null)
        {
            src = SrcOf(tr.TableOf(nt.SchemaObject), null);
            sc.Srcs.Insert(0, src);
            from = Q(src.Table.Name) + " AS " + Q(src.Alias) + ", " + from;
        }
        return src.Table != null ? src : throw new SqlError(4421, $"Derived table '{name}' is not updatable.");
    }

    void Update(UpdateSpecification u)
    {
        // UPDATE with OUTPUT or TOP, or with a target other than a plain table name, is refused
        // here, while SQL Server accepts these forms.
        if (u.OutputClause != null || u.OutputIntoClause != null || u.TopRowFilter != null || u.Target is not NamedTableReference nt) throw Unsupported(u);
        var tr = new Translator(this); var sc = new Scope(null); string from = null; Src target;
        if (u.FromClause == null) { target = SrcOf(tr.TableOf(nt.SchemaObject), nt.Alias?.Value); sc.Srcs.Add(target); }
        else { from = tr.From(u.FromClause.TableReferences, sc); target = FindTarget(tr, nt, sc, ref from); }
        var t = target.Table;
        var sets = u.SetClauses.Select(x =>
        {
            if (x is not AssignmentSetClause a || a.Column == null) throw Unsupported(x);
            string cn = a.Column.MultiPartIdentifier.Identifiers[^1].Value;
            var col = t.Col(cn) ?? throw new SqlError(207, $"Invalid column name '{cn}'.");
            if (col.Identity) throw new SqlError(8102, $"Cannot update identity column '{col.Name}'.");
            return (Col: Q(col.Name), Val: tr.Assign(tr.Expr(Compound(a.Column, a.AssignmentKind, a.NewValue), sc), col.Type).S);
        }).ToList();
        string where = u.WhereClause == null ? "" : " WHERE " + tr.Bool(u.WhereClause.SearchCondition, sc);
        int n;
        if (from == null)
            n = Db.Exec($"UPDATE {Q(t.Name)} AS {Q(target.Alias)} SET {string.Join(", ", sets.Select(s => s.Col + " = " + s.Val))}{where}", tr.Params);
        else
        {
            // Work out the new values with the joins, then change each target row once.
            var rows = Db.Rows($"SELECT {Q(target.Alias)}.rowid{string.Concat(sets.Select(s => ", " + s.Val))} FROM {from}{where}", tr.Params);
            string sql = $"UPDATE {Q(t.Name)} SET {string.Join(", ", sets.Select((s, i) => s.Col + " = @u" + i))} WHERE rowid = @rid";
            var seen = new HashSet<long>();
            Db.Atomic(() =>
            {
                foreach (var r in rows.Where(r => seen.Add((long)r[0])))
                {
                    var p = new Dictionary<string, object> { ["@rid"] = r[0] };
                    for (int i = 0; i < sets.Count; i++) p["@u" + i] = r[i + 1];
                    Db.Exec(sql, p);
                }
            });
            n = seen.Count;
        }
        Done(0xC5, n);
    }

    void Delete(DeleteSpecification d)
    {
        // DELETE with OUTPUT or TOP, or with a target other than a plain table name, is refused
        // here, while SQL Server accepts these forms.
        if (d.OutputClause != null || d.OutputIntoClause != null || d.TopRowFilter != null || d.Target is not NamedTableReference nt) throw Unsupported(d);
        var tr = new Translator(this); var sc = new Scope(null); int n;
        if (d.FromClause == null)
        {
            var src = SrcOf(tr.TableOf(nt.SchemaObject), nt.Alias?.Value); sc.Srcs.Add(src);
            string where = d.WhereClause == null ? "" : " WHERE " + tr.Bool(d.WhereClause.SearchCondition, sc);
            n = Db.Exec($"DELETE FROM {Q(src.Table.Name)} AS {Q(src.Alias)}{where}", tr.Params);
        }
        else
        {
            string from = tr.From(d.FromClause.TableReferences, sc);
            var src = FindTarget(tr, nt, sc, ref from);
            string where = d.WhereClause == null ? "" : " WHERE " + tr.Bool(d.WhereClause.SearchCondition, sc);
            n = Db.Exec($"DELETE FROM {Q(src.Table.Name)} WHERE rowid IN (SELECT {Q(src.Alias)}.rowid FROM {from}{where})", tr.Params);
        }
        Done(0xC4, n);
    }

    // ---------- tables ----------
    Column ColumnOf(ColumnDefinition cd, string table, Translator tr)
    {
        // Computed columns are refused here, while SQL Server allows them.
        if (cd.ComputedColumnExpression != null) throw Unsupported(cd.ComputedColumnExpression);
        var c = new Column { Name = cd.ColumnIdentifier.Value, Type = SqlType.From(cd.DataType), BaseTable = table };
        c.BaseColumn = c.Name;
        if (cd.IdentityOptions != null) { c.Identity = true; c.Nullable = false; }
        foreach (var k in cd.Constraints)
        {
            if (k is NullableConstraintDefinition nc) c.Nullable = nc.Nullable && !c.Identity;
            else if (k is UniqueConstraintDefinition u && u.IsPrimaryKey) { c.Key = true; c.Nullable = false; }
            else if (k is DefaultConstraintDefinition dc) c.Default = tr.Assign(tr.Expr(dc.Expression, null), c.Type).S;
        }
        if (cd.DefaultConstraint != null) c.Default = tr.Assign(tr.Expr(cd.DefaultConstraint.Expression, null), c.Type).S;
        return c;
    }

    static string ColumnSql(Column c) => Q(c.Name) + " " + (c.Identity && c.Key ? "INTEGER PRIMARY KEY AUTOINCREMENT"
        : c.Type.Affinity + (c.Type.IsString ? " COLLATE CI" : "") + (c.Nullable ? "" : " NOT NULL") + (c.Default != null ? $" DEFAULT ({c.Default})" : ""));

    void CreateTable(CreateTableStatement ct)
    {
        string name = ct.SchemaObjectName.BaseIdentifier.Value;
        if (Db.Find(name) != null || Db.Proc(name) != null) throw new SqlError(2714, $"There is already an object named '{name}' in the database.");
        var tr = new Translator(this);
        var t = new Table { Name = name };
        var uniques = new List<List<string>>(); long seed = 1;
        foreach (var cd in ct.Definition.ColumnDefinitions)
        {
            t.Cols.Add(ColumnOf(cd, name, tr));
            // Only the identity seed is read, so the increment is not applied here, unlike SQL
            // Server, which steps by the declared increment.
            if (cd.IdentityOptions?.IdentitySeed != null) seed = Convert.ToInt64(Eval(cd.IdentityOptions.IdentitySeed, SqlType.BigInt).V);
            foreach (var u in cd.Constraints.OfType<UniqueConstraintDefinition>().Where(u => !u.IsPrimaryKey)) uniques.Add(new() { cd.ColumnIdentifier.Value });
        }
        var pk = t.Cols.Where(c => c.Key).Select(c => c.Name).ToList();
        foreach (var k in ct.Definition.TableConstraints)
        {
            if (k is UniqueConstraintDefinition u)
            {
                var names = u.Columns.Select(x => x.Column.MultiPartIdentifier.Identifiers[^1].Value).ToList();
                if (u.IsPrimaryKey) pk.AddRange(names); else uniques.Add(names);
            }
            else if (k is DefaultConstraintDefinition dc && dc.Column != null && t.Col(dc.Column.Value) is Column c)
                c.Default = tr.Assign(tr.Expr(dc.Expression, null), c.Type).S;
        }
        foreach (var p in pk) { var c = t.Col(p) ?? throw new SqlError(1911, $"Column name '{p}' does not exist in the target table or view."); c.Key = true; c.Nullable = false; }
        var ident = t.Identity;
        bool identIsKey = ident != null && pk.Count == 1 && pk[0].Equals(ident.Name, StringComparison.OrdinalIgnoreCase);
        var defs = t.Cols.Select(c => c == ident ? Q(c.Name) + " INTEGER PRIMARY KEY AUTOINCREMENT" : ColumnSql(c)).ToList();
        if (pk.Count > 0 && !identIsKey) defs.Add($"{(ident == null ? "PRIMARY KEY" : "UNIQUE")} ({string.Join(", ", pk.Select(Q))})");
        defs.AddRange(uniques.Select(u => $"UNIQUE ({string.Join(", ", u.Select(Q))})"));
        Db.CreateTable(t, $"CREATE TABLE {Q(name)} ({string.Join(", ", defs)})", seed);
    }

    // ---------- procedures ----------
    void Execute(ExecuteSpecification spec)
    {
        switch (spec.ExecutableEntity)
        {
            case ExecutableStringList sl:
                {
                    string sql = string.Concat(sl.Strings.Select(x => Eval(x, SqlType.NVarCharMax).V as string));
                    var saved = vars; vars = NewFrame();
                    try { Run(sql); } finally { vars = saved; }
                    break;
                }
            case ExecutableProcedureReference pr when pr.ProcedureReference.ProcedureReference != null:
                {
                    var args = pr.Parameters.Select(p =>
                    {
                        var a = new Arg { Name = p.Variable?.Name, Output = p.IsOutput, Default = p.ParameterValue is DefaultLiteral };
                        if (p.IsOutput && p.ParameterValue is VariableReference vr) a.Target = vr.Name;
                        if (!a.Default) (a.Value, a.Type) = Eval(p.ParameterValue, null);
                        return a;
                    }).ToList();
                    int rc = Call(pr.ProcedureReference.ProcedureReference.Name.BaseIdentifier.Value, args);
                    foreach (var a in args.Where(a => a.Target != null && a.Param != null))
                        if (Var(a.Target) is Var v) v.Value = Conv.To(a.Out, v.Type);
                    if (spec.Variable != null && Var(spec.Variable.Name) is Var rv) rv.Value = (long)rc;
                    break;
                }
            default: throw Unsupported(spec.ExecutableEntity);
        }
    }

    /// <summary>
    /// These system procedures return 0 and change nothing here, whereas SQL Server creates logins,
    /// users and role memberships, changes configuration and so on.
    /// </summary>
    static readonly HashSet<string> noOpProcs = new(StringComparer.OrdinalIgnoreCase)
    {
        "sp_addlogin", "sp_droplogin", "sp_addsrvrolemember", "sp_dropsrvrolemember", "sp_adduser", "sp_dropuser", "sp_grantdbaccess",
        "sp_addrolemember", "sp_droprolemember", "sp_defaultdb", "sp_password", "sp_configure", "sp_reset_connection", "sp_changedbowner", "sp_grantlogin",
        "sp_addextendedproperty", "sp_updatestats", "sp_dboption"
    };

    int Call(string name, List<Arg> args)
    {
        name = name.Split('.')[^1].Trim('[', ']'); // RPC names may come as [dbo].[name]
        if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            if (args.Count == 0 || args[0].Value is not string sql) throw new SqlError(214, "Procedure expects parameter '@statement' of type 'ntext/nchar/nvarchar'.");
            var frame = NewFrame();
            var decl = args.Count > 1 && args[1].Value is string d
                ? System.Text.RegularExpressions.Regex.Matches(d, @"(@[\w@#$]+)\s+(\w+)\s*(?:\(\s*(\w+)\s*(?:,\s*(\d+)\s*)?\))?", System.Text.RegularExpressions.RegexOptions.None)
                    .ToDictionary(m => m.Groups[1].Value, m => SqlType.Parse(m.Groups[2].Value, m.Groups.Values.Skip(3).Where(g => g.Success).Select(g => g.Value).ToList()), StringComparer.OrdinalIgnoreCase)
                : new Dictionary<string, SqlType>(StringComparer.OrdinalIgnoreCase);
            foreach (var a in args.Skip(2))
            {
                if (a.Default) throw new SqlError(8178, $"The parameterized query '({args[1].Value}){sql}' expects the parameter '{a.Name}', which was not supplied.");
                var t = decl.GetValueOrDefault(a.Name ?? "") ?? a.Type;
                frame[a.Name] = new Var(t, Conv.To(a.Value, t)); a.Param = a.Name;
            }
            var (saved, opts) = (vars, (NoCount, FmtOnly, Browse)); vars = frame;
            try { Run(sql); foreach (var a in args.Skip(2)) a.Out = frame[a.Name].Value; }
            finally { (vars, (NoCount, FmtOnly, Browse)) = (saved, opts); } // SET options made inside end with it, as in SQL Server
            return 0;
        }
        if (name.StartsWith("sp_tablecollations", StringComparison.OrdinalIgnoreCase)) { TableCollations(args[0].Value as string ?? ""); return 0; }
        if (noOpProcs.Contains(name)) return 0;
        var proc = Db.Proc(name) ?? throw new SqlError(2812, $"Could not find stored procedure '{name}'.");
        var vs = NewFrame();
        for (int i = 0; i < proc.Parameters.Count; i++)
        {
            var pp = proc.Parameters[i]; string pn = pp.VariableName.Value; var type = SqlType.From(pp.DataType);
            var a = args.FirstOrDefault(x => pn.Equals(x.Name, StringComparison.OrdinalIgnoreCase)) ?? (i < args.Count && args[i].Name == null ? args[i] : null);
            object v = a != null && !a.Default ? Conv.To(a.Value, type)
                : pp.Value != null ? Eval(pp.Value, type).V
                : throw new SqlError(201, $"Procedure or function '{name}' expects parameter '{pn}', which was not supplied.");
            vs[pn] = new Var(type, v);
            if (a != null) a.Param = pn;
        }
        var (sv, sp, sr, so) = (vars, inProc, returnValue, (NoCount, FmtOnly, Browse));
        vars = vs; inProc = true; returnValue = null; NestLevel++;
        try
        {
            ExecList(proc.StatementList?.Statements ?? new List<TSqlStatement>());
            foreach (var a in args.Where(x => x.Param != null)) a.Out = vs[a.Param].Value;
            return returnValue == null ? 0 : (int)Convert.ToInt64(returnValue);
        }
        finally { (vars, inProc, returnValue, (NoCount, FmtOnly, Browse)) = (sv, sp, sr, so); NestLevel--; }
    }

    // What SqlBulkCopy asks before it sends rows: one row per column (colid, name, tds collation, collation name).
    void TableCollations(string arg)
    {
        var t = Db.Find(arg.Split('.')[^1].Trim('[', ']')) ?? throw new SqlError(208, $"Invalid object name '{arg}'.");
        var cols = new List<Column>
        {
            new() { Name = "colid", Type = new SqlType(K.SmallInt) }, new() { Name = "name", Type = new SqlType(K.NVarChar, 128) },
            new() { Name = "tds_collation", Type = new SqlType(K.Binary, 5) }, new() { Name = "collation", Type = new SqlType(K.NVarChar, 128) }
        };
        Send(cols, t.Cols.Select((c, i) => new object[] { (long)(i + 1), c.Name, c.Type.IsString ? TdsWriter.Collation : null, null }).ToList());
    }

    void Dbcc(DbccStatement d)
    {
        // Unlike SQL Server, DBCC commands other than CHECKIDENT do nothing here.
        if (d.Command != DbccCommand.CheckIdent) return; // other DBCC commands have nothing to do here
        var t = Db.Find((Eval(d.Literals[0].Value, SqlType.NVarChar).V as string ?? "").Split('.')[^1].Trim('[', ']'))
            ?? throw new SqlError(2501, "Cannot find a table or object with the name specified.");
        // Without a new seed value, CHECKIDENT does nothing here, whereas SQL Server reports the
        // current identity value and can correct it.
        if (d.Literals.Count > 2 && t.Identity != null)
        {
            long seed = Convert.ToInt64(Eval(d.Literals[2].Value, SqlType.BigInt).V);
            Db.Exec("DELETE FROM sqlite_sequence WHERE name = @n; INSERT INTO sqlite_sequence (name, seq) VALUES (@n, @s)", new() { ["@n"] = t.Name, ["@s"] = seed });
        }
    }

    // ---------- backup ----------
    // A backup file holds one or more sets: "SK1BKSET", header length, UTF-8 header lines (key=value), data length, SQLite image.
    static readonly byte[] Magic = Encoding.ASCII.GetBytes("SK1BKSET");

    static List<(Dictionary<string, string> Head, long Offset, long Length)> ReadSets(string path)
    {
        if (!File.Exists(path))
            throw new SqlError(3201, $"Cannot open backup device '{path}'. Operating system error 2(The system cannot find the file specified.).");
        var sets = new List<(Dictionary<string, string>, long, long)>();
        using var f = new BinaryReader(File.OpenRead(path));
        while (f.BaseStream.Position < f.BaseStream.Length)
        {
            if (!f.ReadBytes(8).SequenceEqual(Magic)) throw new SqlError(3241, $"The media family on device '{path}' is incorrectly formed. SQL Server cannot process this media family.");
            var head = Encoding.UTF8.GetString(f.ReadBytes(f.ReadInt32())).Split('\n').Where(l => l.Contains('='))
                .ToDictionary(l => l[..l.IndexOf('=')], l => l[(l.IndexOf('=') + 1)..]);
            long len = f.ReadInt64();
            sets.Add((head, f.BaseStream.Position, len));
            f.BaseStream.Seek(len, SeekOrigin.Current);
        }
        return sets;
    }

    /// <summary>
    /// Only a disk file is accepted as the device, whereas SQL Server also accepts URL and tape
    /// devices.
    /// </summary>
    string Device(IList<DeviceInfo> devs) => devs.Count > 0 && devs[0].PhysicalDevice != null
        ? (Eval(devs[0].PhysicalDevice, SqlType.NVarCharMax).V as string ?? throw new SqlError(3201, "Cannot open backup device ''. Operating system error 2(The system cannot find the file specified.)."))
        : throw new SqlError(40000, "The SQL Server stand-in supports only backups TO DISK.");

    /// <summary>
    /// The database named in the statement is not read and the current database is always copied.
    /// WITH options other than INIT, FORMAT, NAME and DESCRIPTION have no effect here, while SQL
    /// Server honors them.
    /// </summary>
    void Backup(BackupDatabaseStatement bd)
    {
        string path = Device(bd.Devices).Replace('\\', Path.DirectorySeparatorChar);
        bool init = bd.Options.Any(o => o.OptionKind == BackupOptionKind.Init || o.OptionKind == BackupOptionKind.Format);
        string Opt(BackupOptionKind k) => bd.Options.FirstOrDefault(o => o.OptionKind == k)?.Value is ScalarExpression v ? Eval(v, SqlType.NVarCharMax).V as string : null;
        var start = DateTime.Now;
        string tmp = Path.Combine(Db.Folder, $"backup-{Guid.NewGuid():N}.tmp");
        try
        {
            Db.Exec("VACUUM INTO @p", new() { ["@p"] = tmp });
            var data = File.ReadAllBytes(tmp);
            int position = init || !File.Exists(path) ? 1 : ReadSets(path).Count + 1;
            var head = Encoding.UTF8.GetBytes($"BackupName={Opt(BackupOptionKind.Name)}\nBackupDescription={Opt(BackupOptionKind.Description)}\nDatabaseName={Database.Name}\n" +
                $"BackupStartDate={Conv.Fmt(start)}\nBackupFinishDate={Conv.Fmt(DateTime.Now)}\nPosition={position}\nUserName={User}\nServerName={Environment.MachineName}\n");
            if (!Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(path))))
            {
                w.Message(true, 3201, $"Cannot open backup device '{path}'. Operating system error 3(The system cannot find the path specified.).");
                throw new SqlError(3013, "BACKUP DATABASE is terminating abnormally.");
            }
            using var f = new BinaryWriter(new FileStream(path, init ? FileMode.Create : FileMode.Append));
            f.Write(Magic); f.Write(head.Length); f.Write(head); f.Write((long)data.Length); f.Write(data);
            // The page count is the image size divided by 8192 plus one, and only one message is
            // sent. SQL Server reports actual pages per file and includes the elapsed time.
            w.Message(false, 3014, $"BACKUP DATABASE successfully processed {data.Length / 8192 + 1} pages.", 0);
        }
        finally { File.Delete(tmp); }
    }

    void Restore(RestoreStatement rs)
    {
        string path = Device(rs.Devices).Replace('\\', Path.DirectorySeparatorChar);
        var sets = ReadSets(path);
        if (rs.Kind == RestoreStatementKind.HeaderOnly)
        {
            // HEADERONLY returns only these 15 columns, with the type, compression, device and
            // version fields fixed. SQL Server returns many more columns, filled in from the
            // backup.
            string[] names = { "BackupName", "BackupDescription", "BackupType", "ExpirationDate", "Compressed", "Position", "DeviceType", "UserName", "ServerName",
                               "DatabaseName", "DatabaseVersion", "DatabaseCreationDate", "BackupSize", "BackupStartDate", "BackupFinishDate" };
            SqlType[] types = { SqlType.NVarChar, SqlType.NVarChar, new(K.SmallInt), SqlType.DateTime, new(K.TinyInt), new(K.SmallInt), new(K.TinyInt), SqlType.NVarChar, SqlType.NVarChar,
                                SqlType.NVarChar, SqlType.Int, SqlType.DateTime, SqlType.Dec(20, 0), SqlType.DateTime, SqlType.DateTime };
            var cols = names.Select((n, i) => new Column { Name = n, Type = types[i] }).ToList();
            Send(cols, sets.Select(s => new object[]
            {
                s.Head.GetValueOrDefault("BackupName") is { Length: > 0 } bn ? bn : null, s.Head.GetValueOrDefault("BackupDescription") is { Length: > 0 } bd ? bd : null,
                1L, null, 0L, long.Parse(s.Head["Position"]), 2L, s.Head.GetValueOrDefault("UserName"), s.Head.GetValueOrDefault("ServerName"),
                s.Head.GetValueOrDefault("DatabaseName"), 957L, s.Head.GetValueOrDefault("BackupStartDate"), (double)s.Length,
                s.Head.GetValueOrDefault("BackupStartDate"), s.Head.GetValueOrDefault("BackupFinishDate")
            }).ToList());
            return;
        }
        // Only RESTORE DATABASE and HEADERONLY are handled here. SQL Server also supports forms
        // such as RESTORE LOG, FILELISTONLY and VERIFYONLY.
        if (rs.Kind != RestoreStatementKind.Database) throw Unsupported(rs);
        // Only the FILE option is read, so options such as REPLACE, MOVE and NORECOVERY have no
        // effect here. The database name in the statement is not read either, and the current
        // database is replaced.
        long file = rs.Options.OfType<ScalarExpressionRestoreOption>().FirstOrDefault(o => o.OptionKind == RestoreOptionKind.File) is { } fo ? Convert.ToInt64(Eval(fo.Value, SqlType.Int).V) : 1;
        var set = sets.FirstOrDefault(s => s.Head["Position"] == file.ToString());
        if (set.Head == null) throw new SqlError(3206, $"No entry in sysdevices for backup device '{path}'. Update sysdevices and rerun statement.");
        string tmp = Path.Combine(Db.Folder, $"restore-{Guid.NewGuid():N}.tmp");
        try
        {
            using (var f = File.OpenRead(path)) { f.Seek(set.Offset, SeekOrigin.Begin); var buf = new byte[set.Length]; f.ReadExactly(buf); File.WriteAllBytes(tmp, buf); }
            using (var src = new Microsoft.Data.Sqlite.SqliteConnection($"Data Source={tmp};Pooling=False")) { src.Open(); src.BackupDatabase(Db.Conn); }
            Db.Reload();
        }
        finally { File.Delete(tmp); }
    }
}
