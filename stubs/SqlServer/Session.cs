// Stand-in for SQL Server (for the Sk1 program's tests and examples).
// This file: one client connection's session - runs T-SQL batches, RPC calls (sp_executesql and
// stored procedures), transactions, bulk loads and backups statement by statement against the
// Database, and writes the results, row counts and errors as TDS tokens.
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using static SqlServerStandIn.Translator;

namespace SqlServerStandIn;

public sealed class Var { public SqlType Type; public object Value; public Var(SqlType t, object v) { Type = t; Value = v; } }

public sealed class Arg { public string Name, Target, Param; public object Value, Out; public SqlType Type; public bool Output, Default; }

enum Flow { Next, Return, Break, Continue }

public sealed partial class Session
{
    public readonly Database Db;
    public string User = "sk1";
    public readonly int Spid;
    static int spids = 50;
    public bool NoCount, FmtOnly, Browse;
    string identityInsert;
    public int TranCount; public long TxId;
    public readonly HashSet<string> UndoTables = new(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<string, long> savepoints = new(StringComparer.OrdinalIgnoreCase);
    public object Identity; public long RowCount; public int LastError, NestLevel; public string LastErrorMessage = "";
    Dictionary<string, Var> vars = NewFrame();
    bool inProc; object returnValue;
    TdsWriter w; string batchText;
    (Table T, bool KeepNulls)? bulk;

    public Session(Database db) { Db = db; Spid = Interlocked.Increment(ref spids); }
    static Dictionary<string, Var> NewFrame() => new(StringComparer.OrdinalIgnoreCase);
    public Var Var(string name) => vars.GetValueOrDefault(name);

    // ---------- requests ----------
    void Locked(TdsWriter writer, Action a)
    {
        // Every request of every connection runs under this one database-wide lock, so sessions
        // execute one at a time, whereas SQL Server runs them concurrently with finer-grained
        // locking.
        lock (Db.Lock)
        {
            Db.Current = this; w = writer;
            try { a(); }
            finally { Db.Current = null; inProc = false; }
        }
    }

    public void Batch(string text, TdsWriter writer)
    {
        Locked(writer, () =>
        {
            vars = NewFrame();
            // The first error ends the whole batch in this stub; SQL Server ends only the failing
            // statement for many errors, such as a key violation, and runs the rest of the batch.
            try { Run(text); }
            catch (Exception e) { Error(ToSqlError(e)); w.Done(0xFD, 2, 0, 0); }
        });
        writer.Finish();
    }

    public void Rpc(TdsReader r, TdsWriter writer) => Locked(writer, () =>
    {
        while (!r.End)
        {
            int len = r.UShort();
            // Only procedure id 10 (sp_executesql) is accepted by id; SQL Server also serves other
            // ids, such as those for sp_prepare and sp_execute.
            string name = len == 0xFFFF ? (r.UShort() is var id && id == 10 ? "sp_executesql" : throw new SqlError(2812, $"Could not find stored procedure with id {id}.")) : r.Str(len);
            r.UShort();
            var args = new List<Arg>();
            while (!r.End && r.Peek() is not (0x80 or 0xFF or 0xFE))
            {
                string pn = r.BVarChar(); int st = r.Byte(); var ti = r.ReadTypeInfo(false);
                args.Add(new Arg { Name = pn == "" ? null : pn, Type = ti.Sql, Value = Conv.ToStore(r.ReadValue(ti, false)), Output = (st & 1) != 0, Default = (st & 2) != 0 });
            }
            bool more = !r.End; if (more) r.Byte();
            int status = 0;
            try
            {
                vars = NewFrame(); inProc = true;
                int rc = Call(name, args);
                w.ReturnStatus(rc);
                for (int i = 0; i < args.Count; i++)
                    if (args[i].Output) w.ReturnValue(i, args[i].Name, args[i].Type, Conv.ToClr(args[i].Param != null ? args[i].Out : args[i].Value, args[i].Type));
            }
            catch (Exception e) { Error(ToSqlError(e)); status = 2; }
            w.Done(0xFE, (more ? 1 : 0) | status, 0, 0);
        }
    });

    public void TransactionRequest(TdsReader r, TdsWriter writer) => Locked(writer, () =>
    {
        string Name() => r.End ? "" : Encoding.Unicode.GetString(r.Bytes(r.Byte()));
        try
        {
            switch (r.UShort())
            {
                // The isolation level byte and the transaction name are read and discarded, so
                // this begin request never changes the isolation level as SQL Server's would.
                case 5: r.Byte(); Name(); Begin(); break;
                case 7: Name(); TranCount = Math.Min(TranCount, 1); Commit(); break;
                case 8: Rollback(Name()); break;
                case 9: Save(Name()); break;
                default: throw new SqlError(40000, "The SQL Server stand-in does not support this transaction manager request.");
            }
            w.Done(0xFD, 0, 0, 0);
        }
        catch (Exception e) { Error(ToSqlError(e)); w.Done(0xFD, 2, 0, 0); }
    });

    public void BulkLoad(TdsReader r, TdsWriter writer) => Locked(writer, () =>
    {
        try
        {
            var (t, keepNulls) = bulk ?? throw new SqlError(4022, "Bulk load data was expected but not sent. The batch will be terminated.");
            bulk = null;
            if (r.Byte() != 0x81) throw new SqlError(4804, "The bulk load stream does not start with column metadata.");
            int count = r.UShort(); var infos = new List<TypeInfo>(); var cols = new List<Column>();
            for (int i = 0; i < count; i++)
            {
                r.Int(); r.UShort(); infos.Add(r.ReadTypeInfo(true)); string cn = r.BVarChar();
                cols.Add(t.Col(cn) ?? throw new SqlError(207, $"Invalid column name '{cn}'."));
            }
            var extra = t.Cols.Where(c => !cols.Contains(c) && c.Default != null && !c.Identity).ToList();
            string sql = $"INSERT INTO {Q(t.Name)} ({string.Join(", ", cols.Concat(extra).Select(c => Q(c.Name)))}) VALUES " +
                $"({string.Join(", ", cols.Select((c, i) => !keepNulls && c.Default != null ? $"coalesce(@p{i}, {c.Default})" : "@p" + i).Concat(extra.Select(c => c.Default)))})";
            int n = 0;
            Db.Atomic(() =>
            {
                while (!r.End)
                {
                    byte tok = r.Byte();
                    if (tok != 0xD1) break;
                    var p = new Dictionary<string, object>();
                    for (int i = 0; i < count; i++) p["@p" + i] = Conv.To(Conv.ToStore(r.ReadValue(infos[i], true)), cols[i].Type);
                    try { Db.Exec(sql, p); } catch (SqliteException e) { throw Map(e); }
                    n++;
                }
            });
            RowCount = n;
            w.Done(0xFD, 0x10, 0xF0, n);
        }
        catch (Exception e) { Error(ToSqlError(e)); w.Done(0xFD, 2, 0, 0); }
    });

    public void Reset(bool keepTran)
    {
        NoCount = FmtOnly = Browse = false; identityInsert = null; bulk = null;
        if (!keepTran) Close();
    }

    public void Close()
    {
        if (TranCount == 0) return;
        lock (Db.Lock) { Db.Current = this; try { Db.Rollback(this, 0); } finally { Db.Current = null; TranCount = 0; UndoTables.Clear(); } }
    }

    // ---------- statements ----------
    Flow Run(string text)
    {
        var script = (TSqlScript)new TSql170Parser(true).Parse(new StringReader(text), out var errors);
        if (errors.Count > 0) throw new SqlError(102, errors[0].Message, 15);
        string prev = batchText; batchText = text;
        try
        {
            foreach (var b in script.Batches)
                if (ExecList(b.Statements) == Flow.Return) return Flow.Return;
            return Flow.Next;
        }
        finally { batchText = prev; }
    }

    Flow ExecList(IList<TSqlStatement> list)
    {
        foreach (var st in list) { var f = Exec(st); if (f != Flow.Next) return f; }
        return Flow.Next;
    }

    Flow Exec(TSqlStatement st)
    {
        try { return ExecCore(st); }
        catch (Exception e) when (e is not SqlError) { throw ToSqlError(e); }
    }

    Flow ExecCore(TSqlStatement st)
    {
        switch (st)
        {
            case SelectStatement sel: Select(sel); break;
            case InsertStatement ins: Insert(ins.InsertSpecification); break;
            case UpdateStatement upd: Update(upd.UpdateSpecification); break;
            case DeleteStatement del: Delete(del.DeleteSpecification); break;
            case TruncateTableStatement tt:
                {
                    var t = new Translator(this).TableOf(tt.TableName);
                    Db.Exec($"DELETE FROM {Q(t.Name)}");
                    Db.Exec("DELETE FROM sqlite_sequence WHERE name = @n", new() { ["@n"] = t.Name });
                    break;
                }
            case DeclareVariableStatement dv:
                foreach (var d in dv.Declarations)
                {
                    var t = SqlType.From(d.DataType);
                    // Declaring a name again just replaces the variable here, while SQL Server
                    // rejects a duplicate declaration in the same batch.
                    vars[d.VariableName.Value] = new Var(t, d.Value == null ? null : Eval(d.Value, t).V);
                }
                break;
            case SetVariableStatement sv:
                {
                    var v = Var(sv.Variable.Name) ?? throw new SqlError(137, $"Must declare the scalar variable \"{sv.Variable.Name}\".");
                    if (sv.Expression == null) throw Unsupported(st);
                    v.Value = Eval(Compound(sv.Variable, sv.AssignmentKind, sv.Expression), v.Type).V;
                    break;
                }
            case PredicateSetStatement ps:
                if (ps.Options.HasFlag(SetOptions.NoCount)) NoCount = ps.IsOn;
                if (ps.Options.HasFlag(SetOptions.FmtOnly)) FmtOnly = ps.IsOn;
                if (ps.Options.HasFlag(SetOptions.NoBrowsetable)) Browse = ps.IsOn;
                break;
            case SetIdentityInsertStatement si: identityInsert = si.IsOn ? new Translator(this).TableOf(si.Table).Name : null; break;
            case IfStatement ifs: return Test(ifs.Predicate) ? Exec(ifs.ThenStatement) : ifs.ElseStatement != null ? Exec(ifs.ElseStatement) : Flow.Next;
            case WhileStatement ws:
                while (Test(ws.Predicate))
                {
                    var f = Exec(ws.Statement);
                    if (f == Flow.Break) break;
                    if (f == Flow.Return) return f;
                }
                break;
            case BreakStatement: return Flow.Break;
            case ContinueStatement: return Flow.Continue;
            case BeginEndBlockStatement be: return ExecList(be.StatementList.Statements);
            case TryCatchStatement tc:
                try { return ExecList(tc.TryStatements.Statements); }
                catch (SqlError e) { LastError = e.Number; LastErrorMessage = e.Message; return ExecList(tc.CatchStatements.Statements); }
            case ReturnStatement rs: returnValue = rs.Expression == null ? 0L : Eval(rs.Expression, SqlType.Int).V; return Flow.Return;
            case PrintStatement pr: w.Message(false, 0, Eval(pr.Expression, SqlType.NVarCharMax).V as string ?? "", 0); break;
            case RaiseErrorStatement re:
                {
                    string msg = Eval(re.FirstParameter, SqlType.NVarCharMax).V as string ?? "";
                    var args = re.OptionalParameters.Select(p => Eval(p, null).V).ToList(); int ai = 0;
                    // Each format specifier is replaced by the invariant text of the next
                    // argument, ignoring width, precision and type, so '%5d' with 7 gives '7' here
                    // rather than SQL Server's padded '    7'.
                    msg = Regex.Replace(msg, @"%[-+ 0#]*\d*(?:\.\d+)?[a-zA-Z]", m => ai < args.Count ? Convert.ToString(args[ai++], System.Globalization.CultureInfo.InvariantCulture) : m.Value);
                    int sev = Convert.ToInt32(Eval(re.SecondParameter, SqlType.Int).V);
                    if (sev > 10) throw new SqlError(50000, msg, sev);
                    w.Message(false, 50000, msg, sev);
                    break;
                }
            case ThrowStatement th:
                throw th.ErrorNumber == null ? new SqlError(LastError, LastErrorMessage)
                    : new SqlError(Convert.ToInt32(Eval(th.ErrorNumber, SqlType.Int).V), Eval(th.Message, SqlType.NVarCharMax).V as string ?? "");
            case BeginTransactionStatement: Begin(); break;
            case CommitTransactionStatement: Commit(); break;
            case RollbackTransactionStatement rb: Rollback(rb.Name?.Value); break;
            case SaveTransactionStatement sv: Save(sv.Name?.Value ?? ""); break;
            case CreateTableStatement ct: CreateTable(ct); break;
            case DropTableStatement dt:
                foreach (var o in dt.Objects)
                {
                    var t = Db.Find(o.BaseIdentifier.Value);
                    if (t != null) Db.DropTable(t);
                    else if (!dt.IsIfExists) throw new SqlError(3701, $"Cannot drop the table '{o.BaseIdentifier.Value}', because it does not exist or you do not have permission.");
                }
                break;
            case AlterTableAddTableElementStatement at:
                {
                    var tr = new Translator(this); var t = tr.TableOf(at.SchemaObjectName);
                    foreach (var cd in at.Definition.ColumnDefinitions) { var c = ColumnOf(cd, t.Name, tr); Db.AddColumn(t, c, ColumnSql(c)); }
                    foreach (var dc in at.Definition.TableConstraints.OfType<DefaultConstraintDefinition>())
                    {
                        var c = t.Col(dc.Column.Value) ?? throw new SqlError(1911, $"Column name '{dc.Column.Value}' does not exist in the target table or view.");
                        Db.SetDefault(t, c, tr.Assign(tr.Expr(dc.Expression, null), c.Type).S);
                    }
                    break; // foreign keys and checks are not enforced here
                }
            case AlterTableStatement: break; // constraint checking on/off and the like have no effect here
            case CreateIndexStatement ci:
                {
                    var t = new Translator(this).TableOf(ci.OnName);
                    // Only the key column names are used: sort direction, INCLUDE columns, filters
                    // and clustering are dropped, where SQL Server would apply them.
                    Db.Exec($"CREATE {(ci.Unique ? "UNIQUE " : "")}INDEX {Q(t.Name + "_" + ci.Name.Value)} ON {Q(t.Name)} ({string.Join(", ", ci.Columns.Select(c => Q(c.Column.MultiPartIdentifier.Identifiers[^1].Value)))})");
                    break;
                }
            case ProcedureStatementBody pb:
                Db.SaveProc(pb.ProcedureReference.Name.BaseIdentifier.Value, batchText.Substring(pb.StartOffset, pb.FragmentLength), st is not CreateProcedureStatement);
                break;
            case DropProcedureStatement dp:
                foreach (var o in dp.Objects)
                {
                    if (Db.Proc(o.BaseIdentifier.Value) != null) Db.DropProc(o.BaseIdentifier.Value);
                    else if (!dp.IsIfExists) throw new SqlError(3701, $"Cannot drop the procedure '{o.BaseIdentifier.Value}', because it does not exist or you do not have permission.");
                }
                break;
            case ExecuteStatement es: Execute(es.ExecuteSpecification); break;
            case InsertBulkStatement ib: bulk = (new Translator(this).TableOf(ib.To), batchText.Contains("KEEP_NULLS", StringComparison.OrdinalIgnoreCase)); break;
            case UseStatement us:
                // Known names are accepted but nothing switches: every session keeps working in
                // the one database, unlike SQL Server's USE.
                if (!new[] { Database.Name, "master", "tempdb" }.Contains(us.DatabaseName.Value, StringComparer.OrdinalIgnoreCase))
                    throw new SqlError(911, $"Database '{us.DatabaseName.Value}' does not exist. Make sure that the name is entered correctly.");
                break;
            case BackupDatabaseStatement bd: Backup(bd); break;
            case RestoreStatement rs: Restore(rs); break;
            case DbccStatement dbcc: Dbcc(dbcc); break;
            case CreateDatabaseStatement or AlterDatabaseStatement or CreateLoginStatement or AlterLoginStatement or DropLoginStatement
                or CreateUserStatement or AlterUserStatement or DropUserStatement or GrantStatement or DenyStatement or RevokeStatement
                or AlterServerRoleStatement or AlterRoleStatement or CreateSchemaStatement or CheckpointStatement:
                break; // logins, users and permissions mean nothing to the stand-in
            default:
                if (st.GetType().Name.StartsWith("Set")) break; // SET options other than the ones above have no effect here
                throw Unsupported(st);
        }
        return Flow.Next;
    }

    static SqlError Unsupported(TSqlFragment f) => new(40000, $"The SQL Server stand-in does not support {f.GetType().Name}.");

    static ScalarExpression Compound(ScalarExpression target, AssignmentKind k, ScalarExpression value) => k switch
    {
        AssignmentKind.Equals => value,
        _ => new BinaryExpression
        {
            FirstExpression = target, SecondExpression = value,
            BinaryExpressionType = k switch
            {
                AssignmentKind.AddEquals => BinaryExpressionType.Add, AssignmentKind.SubtractEquals => BinaryExpressionType.Subtract,
                AssignmentKind.MultiplyEquals => BinaryExpressionType.Multiply, AssignmentKind.DivideEquals => BinaryExpressionType.Divide,
                _ => BinaryExpressionType.Modulo
            }
        }
    };

    // Evaluates an expression outside any table; converts it to the target type when one is given.
    (object V, SqlType T) Eval(ScalarExpression x, SqlType target)
    {
        var tr = new Translator(this);
        var e = tr.Expr(x, null);
        if (target != null) e = tr.Assign(e, target);
        return (e.IsLit ? e.Lit : Db.Scalar("SELECT " + e.S, tr.Params), e.T);
    }

    bool Test(BooleanExpression b)
    {
        var tr = new Translator(this);
        return Convert.ToInt64(Db.Scalar($"SELECT CASE WHEN {tr.Bool(b, null)} THEN 1 ELSE 0 END", tr.Params)) == 1;
    }

    void Done(int cmd, long count)
    {
        RowCount = count;
        w.Done(inProc ? (byte)0xFF : (byte)0xFD, 0x01 | (NoCount ? 0 : 0x10), cmd, count);
    }

    void Error(SqlError e)
    {
        LastError = e.Number; LastErrorMessage = e.Message;
        w.Message(true, e.Number, e.Message, e.Class);
    }

    SqlError ToSqlError(Exception e)
    {
        if (e is SqlError s) return s;
        if (e is SqliteException q) return Map(q);
        Console.Error.WriteLine("stand-in failure: " + e);
        return new SqlError(50000, $"The SQL Server stand-in failed: {e.GetType().Name}: {e.Message}");
    }

    SqlError Map(SqliteException e)
    {
        if (Functions.Pending is SqlError pending) { Functions.Pending = null; return pending; }
        string m = e.Message; var k = Regex.Match(m, @"constraint failed: ([^.\s']+)\.([^,\s']+)");
        // Every unique failure is reported as a primary key violation (2627) named after the
        // table, while SQL Server names the actual constraint and uses 2601 for a unique index.
        if (m.Contains("UNIQUE constraint failed"))
            return new SqlError(2627, $"Violation of PRIMARY KEY constraint 'PK_{k.Groups[1].Value}'. Cannot insert duplicate key in object 'dbo.{k.Groups[1].Value}'. The statement has been terminated.", 14);
        if (m.Contains("NOT NULL constraint failed"))
            return new SqlError(515, $"Cannot insert the value NULL into column '{k.Groups[2].Value}', table '{Database.Name}.dbo.{k.Groups[1].Value}'; column does not allow nulls. INSERT fails.");
        var c = Regex.Match(m, @"no such column: ([^']+)");
        if (c.Success) return new SqlError(207, $"Invalid column name '{c.Groups[1].Value.Split('.')[^1]}'.");
        var t = Regex.Match(m, @"no such table: ([^']+)");
        if (t.Success) return new SqlError(208, $"Invalid object name '{t.Groups[1].Value}'.");
        return new SqlError(50000, Regex.Replace(m, @"^SQLite Error \d+: '(.*)'\.?$", "$1"));
    }

    // ---------- transactions ----------
    static byte[] Desc(long id) => BitConverter.GetBytes(id);

    void Begin()
    {
        if (TranCount++ > 0) return;
        TxId = Db.NextTx++; UndoTables.Clear(); savepoints.Clear();
        w.EnvChange(8, Desc(TxId), Array.Empty<byte>());
    }

    void Commit()
    {
        if (TranCount == 0) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        if (--TranCount > 0) return;
        Db.Commit(this);
        w.EnvChange(9, Array.Empty<byte>(), Desc(TxId));
    }

    void Rollback(string name)
    {
        if (TranCount == 0) throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        // BEGIN ignores transaction names, so a name that is not a savepoint rolls back
        // everything; SQL Server raises an error unless the name is the outermost transaction's.
        if (!string.IsNullOrEmpty(name) && savepoints.TryGetValue(name, out var seq)) { Db.Rollback(this, seq); return; }
        Db.Rollback(this, 0); TranCount = 0; UndoTables.Clear();
        w.EnvChange(10, Array.Empty<byte>(), Desc(TxId));
    }

    void Save(string name)
    {
        if (TranCount == 0) throw new SqlError(628, "Cannot issue SAVE TRANSACTION when there is no active transaction.");
        savepoints[name] = Db.UndoSeq;
    }
}
