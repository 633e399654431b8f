// Stand-in for SQL Server (for the Sk1 program's tests and examples).
// This file: turns T-SQL queries and expressions (as parsed by ScriptDom) into SQLite SQL,
// working out the SQL Server type of every expression on the way, and keeping SQL Server's
// semantics where SQLite differs (case-insensitive text, '+' on strings, date literals, money rounding).
using System.Globalization;
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

// A translated expression: SQLite text, SQL Server type, and the value when it is a constant.
public sealed class E
{
    public string S; public SqlType T; public object Lit; public bool IsLit, IsColumn; public Column Base;
    public E(string s, SqlType t) { S = s; T = t; }
    public override string ToString() => S;
}

public sealed class Src { public string Alias; public Table Table; public List<Column> Cols; }
public sealed class Scope
{
    public Scope Parent; public List<Src> Srcs = new(); public List<Column> Outs;
    public Scope(Scope parent) { Parent = parent; }
}
public sealed class Query { public string Sql; public List<Column> Cols; public bool Simple; public List<(string Var, int Col)> Assign = new(); }

public sealed class Translator
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    readonly Session s;
    public readonly Dictionary<string, object> Params = new();
    public bool Browse;
    public Translator(Session session) { s = session; }

    public static string Q(string id) => "\"" + id.Replace("\"", "\"\"") + "\"";
    public static string Str(string v) => "'" + v.Replace("'", "''") + "'";
    public static string Lit(object v) => v switch
    {
        null or DBNull => "NULL",
        long l => l.ToString(Inv),
        double d => double.IsFinite(d) ? (d.ToString("R", Inv) is var r && (r.Contains('.') || r.Contains('E')) ? r : r + ".0") : "NULL",
        byte[] b => "X'" + Convert.ToHexString(b) + "'",
        _ => Str(v.ToString())
    };
    static E Const(object v, SqlType t) => new(Lit(v), t) { Lit = v, IsLit = true };
    static SqlError Unsupported(TSqlFragment f) => new(40000, $"The SQL Server stand-in does not support {f.GetType().Name}.");

    string Bind(string name, object v) { Params[name] = v; return name; }

    // ---------- queries ----------
    public Query Query(QueryExpression qe, Scope parent, bool top = false)
    {
        switch (qe)
        {
            case QuerySpecification qs: return Spec(qs, parent, top);
            case QueryParenthesisExpression p:
                {
                    var inner = Query(p.QueryExpression, parent, top);
                    return p.OrderByClause == null ? inner : Ordered(inner, p.OrderByClause, null);
                }
            case BinaryQueryExpression b:
                {
                    var l = Query(b.FirstQueryExpression, parent); var r = Query(b.SecondQueryExpression, parent);
                    if (l.Cols.Count != r.Cols.Count)
                        throw new SqlError(205, "All queries combined using a UNION, INTERSECT or EXCEPT operator must have an equal number of expressions in their target lists.");
                    string op = b.BinaryQueryExpressionType switch
                    {
                        BinaryQueryExpressionType.Union => b.All ? "UNION ALL" : "UNION",
                        BinaryQueryExpressionType.Except => "EXCEPT",
                        _ => "INTERSECT"
                    };
                    var cols = l.Cols.Select((c, i) => new Column { Name = c.Name, Type = SqlType.Higher(c.Type, r.Cols[i].Type) }).ToList();
                    var q = new Query { Sql = Part(l) + " " + op + " " + Part(r), Cols = cols };
                    return b.OrderByClause == null && b.OffsetClause == null ? q : Ordered(q, b.OrderByClause, b.OffsetClause);
                }
        }
        throw Unsupported(qe);
    }

    static string Part(Query q) => q.Simple ? q.Sql : "SELECT * FROM (" + q.Sql + ")";

    // ORDER BY on a compound query: terms name output columns (or are ordinals).
    Query Ordered(Query q, OrderByClause ob, OffsetClause off)
    {
        var sb = new StringBuilder("SELECT * FROM (" + q.Sql + ")");
        if (ob != null)
            sb.Append(" ORDER BY ").Append(string.Join(", ", ob.OrderByElements.Select(o =>
            {
                string name = o.Expression is ColumnReferenceExpression c ? c.MultiPartIdentifier.Identifiers[^1].Value : null;
                int i = name == null ? -1 : q.Cols.FindIndex(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
                string term = i >= 0 ? (i + 1).ToString() : o.Expression is IntegerLiteral il ? il.Value : throw new SqlError(104, "ORDER BY items must appear in the select list if the statement contains a UNION, INTERSECT or EXCEPT operator.");
                return term + (o.SortOrder == SortOrder.Descending ? " DESC" : "");
            })));
        if (off != null) sb.Append(" LIMIT ").Append(off.FetchExpression == null ? "-1" : Expr(off.FetchExpression, null).S).Append(" OFFSET ").Append(Expr(off.OffsetExpression, null).S);
        return new Query { Sql = sb.ToString(), Cols = q.Cols };
    }

    Query Spec(QuerySpecification qs, Scope parent, bool top)
    {
        var sc = new Scope(parent);
        string from = qs.FromClause == null ? null : From(qs.FromClause.TableReferences, sc);
        var cols = new List<Column>(); var parts = new List<string>(); var q = new Query { Cols = cols };
        foreach (var el in qs.SelectElements)
        {
            switch (el)
            {
                case SelectStarExpression st:
                    {
                        var srcs = st.Qualifier == null ? sc.Srcs : sc.Srcs.Where(x => x.Alias.Equals(st.Qualifier.Identifiers[^1].Value, StringComparison.OrdinalIgnoreCase)).ToList();
                        if (srcs.Count == 0) throw new SqlError(st.Qualifier == null ? 263 : 107, st.Qualifier == null ? "Must specify table to select from." : $"The column prefix '{st.Qualifier.Identifiers[^1].Value}' does not match with a table name or alias name used in the query.");
                        foreach (var src in srcs)
                            foreach (var c in src.Cols) { parts.Add(Q(src.Alias) + "." + Q(c.Name) + " AS " + Q(c.Name)); cols.Add(Copy(c, c.Name)); }
                        break;
                    }
                case SelectScalarExpression se:
                    {
                        var e = Expr(se.Expression, sc);
                        string name = se.ColumnName?.Value ?? (se.Expression is ColumnReferenceExpression cr ? cr.MultiPartIdentifier.Identifiers[^1].Value : "");
                        parts.Add(e.S + (name != "" ? " AS " + Q(name) : ""));
                        cols.Add(e.Base != null ? Copy(e.Base, name, e.T) : new Column { Name = name, Type = e.T });
                        break;
                    }
                case SelectSetVariable sv:
                    {
                        var e = Expr(sv.Expression, sc);
                        if (sv.AssignmentKind != AssignmentKind.Equals) throw Unsupported(sv);
                        q.Assign.Add((sv.Variable.Name, parts.Count));
                        parts.Add(e.S); cols.Add(new Column { Name = "", Type = e.T });
                        break;
                    }
                default: throw Unsupported(el);
            }
        }
        if (top && Browse)
            foreach (var src in sc.Srcs.Where(x => x.Table != null))
                foreach (var k in src.Table.Cols.Where(c => c.Key))
                    if (!cols.Any(c => c.BaseTable == src.Table.Name && c.BaseColumn == k.Name))
                    { parts.Add(Q(src.Alias) + "." + Q(k.Name)); var h = Copy(k, k.Name); h.Hidden = true; cols.Add(h); }
        sc.Outs = cols;
        var sb = new StringBuilder("SELECT ");
        if (qs.UniqueRowFilter == UniqueRowFilter.Distinct) sb.Append("DISTINCT ");
        sb.Append(string.Join(", ", parts));
        if (from != null) sb.Append(" FROM ").Append(from);
        if (qs.WhereClause != null) sb.Append(" WHERE ").Append(Bool(qs.WhereClause.SearchCondition, sc));
        if (qs.GroupByClause != null)
            sb.Append(" GROUP BY ").Append(string.Join(", ", qs.GroupByClause.GroupingSpecifications.Select(g =>
                g is ExpressionGroupingSpecification eg ? Expr(eg.Expression, sc).S : throw Unsupported(g))));
        if (qs.HavingClause != null) sb.Append(" HAVING ").Append(Bool(qs.HavingClause.SearchCondition, sc));
        bool simple = true;
        if (qs.OrderByClause != null)
        {
            simple = false;
            sb.Append(" ORDER BY ").Append(string.Join(", ", qs.OrderByClause.OrderByElements.Select(o =>
            {
                var e = o.Expression is IntegerLiteral il ? new E(il.Value, SqlType.Int)
                    : o.Expression is ColumnReferenceExpression oc && oc.MultiPartIdentifier.Count == 1 && oc.Collation == null
                      && cols.FirstOrDefault(c => c.Name.Equals(oc.MultiPartIdentifier[0].Value, StringComparison.OrdinalIgnoreCase)) is Column alias
                      && q.Assign.Count == 0 ? new E(Q(alias.Name), alias.Type) { Base = alias.BaseTable != null ? alias : null }
                    : Expr(o.Expression, sc);
                string t = e.T.IsString && e.Base == null && !e.S.Contains(" COLLATE ") ? "(" + e.S + ") COLLATE CI" : e.S;
                return t + (o.SortOrder == SortOrder.Descending ? " DESC" : "");
            })));
        }
        if (qs.TopRowFilter != null)
        {
            var t = Expr(qs.TopRowFilter.Expression, sc);
            if (qs.TopRowFilter.Percent)
            {
                if (!(t.Lit is long p && p >= 100)) throw new SqlError(40000, "The SQL Server stand-in supports only TOP 100 PERCENT.");
            }
            else { sb.Append(" LIMIT ").Append(t.S); simple = false; }
        }
        if (qs.OffsetClause != null)
        {
            sb.Append(" LIMIT ").Append(qs.OffsetClause.FetchExpression == null ? "-1" : Expr(qs.OffsetClause.FetchExpression, sc).S)
              .Append(" OFFSET ").Append(Expr(qs.OffsetClause.OffsetExpression, sc).S);
            simple = false;
        }
        q.Sql = sb.ToString(); q.Simple = simple;
        return q;
    }

    static Column Copy(Column c, string name, SqlType t = null) => new()
    {
        Name = name, Type = t ?? c.Type, Nullable = c.Nullable, Identity = c.Identity, Key = c.Key,
        BaseTable = c.BaseTable, BaseColumn = c.BaseColumn ?? c.Name
    };

    public Table TableOf(SchemaObjectName n)
    {
        // Only the last part of the name is looked up, so schema and database qualifiers are
        // ignored and x.T finds the same table as T. SQL Server resolves each part.
        var t = s.Db.Find(n.BaseIdentifier.Value);
        return t ?? throw new SqlError(208, $"Invalid object name '{string.Join(".", n.Identifiers.Select(i => i.Value))}'.");
    }

    public static Src SrcOf(Table t, string alias) => new()
    {
        Alias = alias ?? t.Name, Table = t,
        Cols = t.Cols.Select(c => new Column { Name = c.Name, Type = c.Type, Nullable = c.Nullable, Identity = c.Identity, Key = c.Key, BaseTable = t.Name, BaseColumn = c.Name }).ToList()
    };

    public string From(IList<TableReference> refs, Scope sc) => string.Join(", ", refs.Select(r => Ref(r, sc)));

    string Ref(TableReference r, Scope sc)
    {
        switch (r)
        {
            case NamedTableReference n when n.SchemaObject.SchemaIdentifier?.Value is string sch
                && (sch.Equals("sys", StringComparison.OrdinalIgnoreCase) || sch.Equals("INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase)):
                {
                    var (sql, cols) = SystemView(sch.ToLowerInvariant() + "." + n.SchemaObject.BaseIdentifier.Value.ToLowerInvariant());
                    var src = new Src { Alias = n.Alias?.Value ?? n.SchemaObject.BaseIdentifier.Value, Cols = cols };
                    sc.Srcs.Add(src);
                    return "(" + sql + ") AS " + Q(src.Alias);
                }
            case NamedTableReference n:
                {
                    var t = TableOf(n.SchemaObject); var src = SrcOf(t, n.Alias?.Value);
                    sc.Srcs.Add(src);
                    return Q(t.Name) + " AS " + Q(src.Alias);
                }
            case QualifiedJoin j:
                {
                    string l = Ref(j.FirstTableReference, sc), rr = Ref(j.SecondTableReference, sc);
                    string kind = j.QualifiedJoinType switch
                    {
                        QualifiedJoinType.LeftOuter => "LEFT JOIN", QualifiedJoinType.RightOuter => "RIGHT JOIN",
                        QualifiedJoinType.FullOuter => "FULL JOIN", _ => "JOIN"
                    };
                    return l + " " + kind + " " + rr + " ON " + Bool(j.SearchCondition, sc);
                }
            case UnqualifiedJoin u when u.UnqualifiedJoinType == UnqualifiedJoinType.CrossJoin:
                return Ref(u.FirstTableReference, sc) + " CROSS JOIN " + Ref(u.SecondTableReference, sc);
            case JoinParenthesisTableReference jp: return "(" + Ref(jp.Join, sc) + ")";
            case QueryDerivedTable d:
                {
                    var q = Query(d.QueryExpression, sc.Parent);
                    var cols = q.Cols.Select((c, i) => new Column { Name = d.Columns.Count > i ? d.Columns[i].Value : c.Name, Type = c.Type }).ToList();
                    sc.Srcs.Add(new Src { Alias = d.Alias.Value, Cols = cols });
                    if (d.Columns.Count == 0) return "(" + q.Sql + ") AS " + Q(d.Alias.Value);
                    return "(WITH _d(" + string.Join(", ", d.Columns.Select(c => Q(c.Value))) + ") AS (" + q.Sql + ") SELECT * FROM _d) AS " + Q(d.Alias.Value);
                }
        }
        throw Unsupported(r);
    }

    // The few catalog views that schema scripts ask about, made from the stand-in's own catalog.
    (string, List<Column>) SystemView(string name)
    {
        // Each catalog view here has only the few columns listed, and every object has schema_id
        // 1. The database rows are fixed as master, tempdb and the one database, and the
        // principals are just sa and the session user. SQL Server's views carry many more columns
        // and objects, and any view not listed here fails with error 208.
        var db = s.Db; var nv = SqlType.NVarChar; var i = SqlType.Int;
        var tables = db.Tables.OrderBy(t => t.Name, StringComparer.OrdinalIgnoreCase).ToList();
        (string[], SqlType[], IEnumerable<object[]>) v = name switch
        {
            "sys.databases" or "sys.sysdatabases" => (new[] { "name", "database_id" }, new[] { nv, i }, new[] { new object[] { "master", 1L }, new object[] { "tempdb", 2L }, new object[] { Database.Name, 5L } }),
            "sys.tables" => (new[] { "name", "object_id", "type", "schema_id" }, new[] { nv, i, nv, i }, tables.Select(t => new object[] { t.Name, db.ObjectId(t.Name), "U", 1L })),
            "sys.objects" or "sys.sysobjects" => (new[] { "name", "object_id", "id", "type", "xtype", "schema_id" }, new[] { nv, i, i, nv, nv, i },
                tables.Select(t => (t.Name, "U")).Concat(db.ProcNames.Select(p => (p, "P"))).Select(o => new object[] { o.Item1, db.ObjectId(o.Item1), db.ObjectId(o.Item1), o.Item2, o.Item2, 1L })),
            "sys.procedures" => (new[] { "name", "object_id", "type" }, new[] { nv, i, nv }, db.ProcNames.Select(p => new object[] { p, db.ObjectId(p), "P" })),
            "sys.columns" or "sys.syscolumns" => (new[] { "object_id", "id", "name", "column_id" }, new[] { i, i, nv, i },
                tables.SelectMany(t => t.Cols.Select((c, k) => new object[] { db.ObjectId(t.Name), db.ObjectId(t.Name), c.Name, (long)k + 1 }))),
            "sys.schemas" => (new[] { "name", "schema_id" }, new[] { nv, i }, new[] { new object[] { "dbo", 1L } }),
            "information_schema.tables" => (new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "TABLE_TYPE" }, new[] { nv, nv, nv, nv },
                tables.Select(t => new object[] { Database.Name, "dbo", t.Name, "BASE TABLE" })),
            "information_schema.columns" => (new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "COLUMN_NAME", "ORDINAL_POSITION", "DATA_TYPE", "IS_NULLABLE", "CHARACTER_MAXIMUM_LENGTH" },
                new[] { nv, nv, nv, nv, i, nv, nv, i },
                tables.SelectMany(t => t.Cols.Select((c, k) => new object[] { Database.Name, "dbo", t.Name, c.Name, (long)k + 1, System.Text.RegularExpressions.Regex.Replace(c.Type.ToString(), @"\(.*", ""), c.Nullable ? "YES" : "NO", c.Type.IsString || c.Type.IsBinary ? (object)(long)c.Type.Len : null }))),
            "information_schema.routines" => (new[] { "ROUTINE_NAME", "ROUTINE_TYPE" }, new[] { nv, nv }, db.ProcNames.Select(p => new object[] { p, "PROCEDURE" })),
            "sys.server_principals" or "sys.database_principals" or "sys.syslogins" or "sys.sql_logins" or "sys.sysusers" =>
                (new[] { "name", "type" }, new[] { nv, nv }, new[] { new object[] { "sa", "S" }, new object[] { s.User, "S" } }),
            _ => throw new SqlError(208, $"Invalid object name '{name}'.")
        };
        var (names, types, rows) = v;
        var cols = names.Select((nm, k) => new Column { Name = nm, Type = types[k] }).ToList();
        var list = rows.ToList();
        string sql = list.Count == 0 ? "SELECT " + string.Join(", ", names.Select(nm => "NULL AS " + Q(nm))) + " WHERE 0"
            : string.Join(" UNION ALL ", list.Select(r => "SELECT " + string.Join(", ", r.Select((x, k) => Lit(x) + " AS " + Q(names[k])))));
        return (sql, cols);
    }

    // ---------- column and variable references ----------
    E Column(ColumnReferenceExpression c, Scope sc)
    {
        var ids = c.MultiPartIdentifier.Identifiers;
        string name = ids[^1].Value, qual = ids.Count > 1 ? ids[^2].Value : null;
        for (var x = sc; x != null; x = x.Parent)
        {
            Src found = null; Column col = null;
            foreach (var src in x.Srcs)
            {
                if (qual != null && !src.Alias.Equals(qual, StringComparison.OrdinalIgnoreCase) && !(src.Table != null && src.Table.Name.Equals(qual, StringComparison.OrdinalIgnoreCase) && !x.Srcs.Any(o => o.Alias.Equals(qual, StringComparison.OrdinalIgnoreCase)))) continue;
                var cc = src.Cols.FirstOrDefault(k => k.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
                if (cc == null) continue;
                if (found != null && qual == null) throw new SqlError(209, $"Ambiguous column name '{name}'.");
                found = src; col = cc;
            }
            if (found != null) return new E(Q(found.Alias) + "." + Q(col.Name), col.Type) { Base = col.BaseTable != null ? col : null, IsColumn = true };
            if (qual == null && x.Outs != null && x.Outs.FirstOrDefault(o => o.Name.Equals(name, StringComparison.OrdinalIgnoreCase)) is Column o)
                return new E(Q(o.Name), o.Type);
        }
        if (qual != null && !AnySrc(sc, qual))
            throw new SqlError(4104, $"The multi-part identifier \"{string.Join(".", ids.Select(i => i.Value))}\" could not be bound.");
        throw new SqlError(207, $"Invalid column name '{name}'.");
    }

    static bool AnySrc(Scope sc, string q)
    {
        for (var x = sc; x != null; x = x.Parent) if (x.Srcs.Any(s => s.Alias.Equals(q, StringComparison.OrdinalIgnoreCase) || s.Table?.Name.Equals(q, StringComparison.OrdinalIgnoreCase) == true)) return true;
        return false;
    }

    public static string ParamName(string var) => "@v_" + new string(var.TrimStart('@').Select(ch => char.IsLetterOrDigit(ch) ? char.ToLowerInvariant(ch) : '_').ToArray());

    E Variable(string name)
    {
        var v = s.Var(name) ?? throw new SqlError(137, $"Must declare the scalar variable \"{name}\".");
        return new E(Bind(ParamName(name), v.Value), v.Type);
    }

    // ---------- expressions ----------
    public E Expr(ScalarExpression x, Scope sc)
    {
        var e = ExprCore(x, sc);
        if (x is PrimaryExpression p && p.Collation != null)
        {
            string c = p.Collation.Value.ToUpperInvariant();
            e = new E("(" + e.S + ") COLLATE " + (c.Contains("BIN") ? "BINARY" : c.Contains("_CS") ? "CS" : "CI"), e.T);
        }
        return e;
    }

    E ExprCore(ScalarExpression x, Scope sc)
    {
        switch (x)
        {
            case ColumnReferenceExpression c: return Column(c, sc);
            case VariableReference v: return Variable(v.Name);
            case GlobalVariableExpression g: return Global(g.Name.ToUpperInvariant());
            case IntegerLiteral i:
                return long.TryParse(i.Value, out var l) ? Const(l, l == (int)l ? SqlType.Int : SqlType.BigInt) : Const(double.Parse(i.Value, Inv), SqlType.Dec(38, 0));
            case NumericLiteral n:
                {
                    var d = decimal.Parse(n.Value, Inv); int sc2 = n.Value.Contains('.') ? n.Value.Length - n.Value.IndexOf('.') - 1 : 0;
                    return new E(n.Value.StartsWith('.') ? "0" + n.Value : n.Value, SqlType.Dec(Math.Max(n.Value.Count(char.IsDigit), sc2 + 1), sc2)) { Lit = (double)d, IsLit = true };
                }
            case RealLiteral r: return Const(double.Parse(r.Value, Inv), SqlType.Float);
            case MoneyLiteral m: return Const(double.Parse(m.Value.TrimStart('$'), Inv), SqlType.Money);
            case StringLiteral st: return Const(st.Value, new SqlType(st.IsNational ? K.NVarChar : K.VarChar, Math.Max(1, st.Value.Length)));
            case NullLiteral: return Const(null, SqlType.Null);
            case BinaryLiteral b: return Const(Convert.FromHexString(b.Value[2..].PadLeft((b.Value.Length - 1) / 2 * 2, '0')), new SqlType(K.VarBinary, (b.Value.Length - 1) / 2));
            case ParenthesisExpression p: { var e = Expr(p.Expression, sc); return new E("(" + e.S + ")", e.T) { Lit = e.Lit, IsLit = e.IsLit, Base = e.Base }; }
            case UnaryExpression u:
                {
                    var e = Expr(u.Expression, sc);
                    if (u.UnaryExpressionType == UnaryExpressionType.Positive) return e;
                    if (u.UnaryExpressionType == UnaryExpressionType.BitwiseNot) return new E("(~" + e.S + ")", e.T);
                    return e.IsLit && e.Lit is long ll ? Const(-ll, e.T) : e.IsLit && e.Lit is double dd ? Const(-dd, e.T) : new E("(-" + e.S + ")", e.T);
                }
            case BinaryExpression b: return Binary(b, sc);
            case FunctionCall f: return Function(f, sc);
            case LeftFunctionCall lf: { var a = Expr(lf.Parameters[0], sc); return new E($"substr({a.S}, 1, {Expr(lf.Parameters[1], sc).S})", StrType(a.T)); }
            case RightFunctionCall rf: { var a = Expr(rf.Parameters[0], sc); return new E($"tf('right', {a.S}, {Expr(rf.Parameters[1], sc).S})", StrType(a.T)); }
            case CastCall cc: return Cast(Expr(cc.Parameter, sc), SqlType.From(cc.DataType), null, false);
            case ConvertCall cv: return Cast(Expr(cv.Parameter, sc), SqlType.From(cv.DataType), cv.Style == null ? null : Expr(cv.Style, sc), false);
            case TryCastCall tc: return Cast(Expr(tc.Parameter, sc), SqlType.From(tc.DataType), null, true);
            case TryConvertCall tv: return Cast(Expr(tv.Parameter, sc), SqlType.From(tv.DataType), tv.Style == null ? null : Expr(tv.Style, sc), true);
            case CoalesceExpression co:
                {
                    var args = co.Expressions.Select(a => Expr(a, sc)).ToList();
                    var t = args.Aggregate(SqlType.Null, (acc, a) => SqlType.Higher(acc, a.T));
                    return new E("coalesce(" + string.Join(", ", args.Select(a => Coerce(a, t).S)) + (args.Count == 1 ? ", NULL" : "") + ")", t);
                }
            case NullIfExpression ni: { var a = Expr(ni.FirstExpression, sc); var b2 = Coerce(Expr(ni.SecondExpression, sc), a.T); return new E($"nullif({a.S}, {b2.S})", a.T); }
            case IIfCall ii:
                {
                    var a = Expr(ii.ThenExpression, sc); var b2 = Expr(ii.ElseExpression, sc); var t = SqlType.Higher(a.T, b2.T);
                    return new E($"(CASE WHEN {Bool(ii.Predicate, sc)} THEN {Coerce(a, t).S} ELSE {Coerce(b2, t).S} END)", t);
                }
            case SearchedCaseExpression sce:
                {
                    var whens = sce.WhenClauses.Select(w => (Bool(w.WhenExpression, sc), Expr(w.ThenExpression, sc))).ToList();
                    var el = sce.ElseExpression == null ? null : Expr(sce.ElseExpression, sc);
                    return Case(whens, el);
                }
            case SimpleCaseExpression sce:
                {
                    var input = Expr(sce.InputExpression, sc);
                    var whens = sce.WhenClauses.Select(w => (Compare(input, "=", Expr(w.WhenExpression, sc)), Expr(w.ThenExpression, sc))).ToList();
                    var el = sce.ElseExpression == null ? null : Expr(sce.ElseExpression, sc);
                    return Case(whens, el);
                }
            case ScalarSubquery sq:
                {
                    var q = Query(sq.QueryExpression, sc);
                    if (q.Cols.Count != 1) throw new SqlError(116, "Only one expression can be specified in the select list when the subquery is not introduced with EXISTS.");
                    return new E("(" + q.Sql + ")", q.Cols[0].Type);
                }
            case ParameterlessCall pc:
                // Every parameterless call other than CURRENT_TIMESTAMP gives the constant 'dbo'.
                // That includes SYSTEM_USER and SESSION_USER, where SQL Server returns the login
                // or session user name for those two.
                return pc.ParameterlessCallType == ParameterlessCallType.CurrentTimestamp ? new E("tf('getdate')", SqlType.DateTime) : Const("dbo", SqlType.NVarChar);
        }
        throw Unsupported(x);
    }

    E Case(List<(string When, E Then)> whens, E el)
    {
        var t = whens.Aggregate(el?.T ?? SqlType.Null, (acc, w) => SqlType.Higher(acc, w.Then.T));
        var sb = new StringBuilder("(CASE");
        foreach (var (w, th) in whens) sb.Append(" WHEN ").Append(w).Append(" THEN ").Append(Coerce(th, t).S);
        if (el != null) sb.Append(" ELSE ").Append(Coerce(el, t).S);
        return new E(sb.Append(" END)").ToString(), t);
    }

    E Global(string name) => name switch
    {
        "@@IDENTITY" => new E(Bind("@s_ident", s.Identity), SqlType.Ident),
        "@@ROWCOUNT" => Const((long)s.RowCount, SqlType.Int),
        "@@TRANCOUNT" => Const((long)s.TranCount, SqlType.Int),
        "@@ERROR" => Const((long)s.LastError, SqlType.Int),
        "@@SPID" => Const((long)s.Spid, new SqlType(K.SmallInt)),
        "@@SERVERNAME" or "@@SERVICENAME" => Const(name == "@@SERVERNAME" ? Environment.MachineName : "MSSQLSERVER", SqlType.NVarChar),
        "@@VERSION" => Const("Microsoft SQL Server 2022 (stand-in over SQLite)", SqlType.NVarChar),
        "@@LANGUAGE" => Const("us_english", SqlType.NVarChar),
        "@@DATEFIRST" => Const(7L, new SqlType(K.TinyInt)),
        "@@MAX_PRECISION" => Const(38L, new SqlType(K.TinyInt)),
        "@@NESTLEVEL" => Const((long)s.NestLevel, SqlType.Int),
        "@@FETCH_STATUS" => Const(-1L, SqlType.Int),
        _ => throw new SqlError(40000, $"The SQL Server stand-in does not support {name}.")
    };

    static SqlType StrType(SqlType t) => t.IsString ? new SqlType(t.Kind is K.NChar or K.NVarChar or K.NText ? K.NVarChar : K.VarChar, t.Kind is K.Text or K.NText ? -1 : t.Len) : SqlType.NVarChar;

    E Cast(E e, SqlType t, E style, bool tryCast)
    {
        if (e.IsLit && style == null && !tryCast) { try { return Const(Conv.To(e.Lit, t), t); } catch (SqlError) { throw; } }
        string st = style == null ? "" : ", " + style.S;
        // a date converted to text keeps the default format only when a style says so
        if (t.IsString && e.T.IsDate && style == null) st = ", 0";
        if (t.IsString && e.T.IsString && t.Len < 0) return new E(e.S, t);
        if (t.IsString && e.T.IsExact && style == null) e = new E($"printf('%.{(e.T.Kind is K.Money or K.SmallMoney ? 2 : e.T.ExactScale)}f', {e.S})", SqlType.NVarChar);
        return new E($"tf('{(tryCast ? "tryconv" : "conv")}', {e.S}, '{t}'{st})", t) { Base = null };
    }

    // Implicit conversion of one side of a comparison (or a CASE/COALESCE branch) to the other side's type.
    public E Coerce(E e, SqlType t)
    {
        if (t == null || t.Kind == K.Null || e.T.Kind == K.Null && !e.IsLit) return e;
        if (e.IsLit && e.Lit != null && (t.IsDate || t.IsNumeric && !e.T.IsNumeric || t.Kind == K.Guid))
            return Const(Conv.To(e.Lit, t), t);
        if (t.IsDate && !e.T.IsDate && !e.IsLit || t.IsNumeric && e.T.IsString && !e.IsLit && !e.IsColumn) return new E($"tf('conv', {e.S}, '{t}')", t);
        return e;
    }

    // Conversion of a value assigned to a column or variable of type t.
    public E Assign(E e, SqlType t)
    {
        if (e.IsLit) return Const(Conv.To(e.Lit, t), t);
        var f = e.T;
        bool same = t.IsString ? f.IsString && f.Kind != K.Guid || t.Kind == K.Guid && f.Kind == K.Guid
            : t.IsDate ? f.IsDate && (t.Kind != K.Date || f.Kind == K.Date)
            : t.Kind == K.Bit ? f.Kind == K.Bit
            : t.IsInteger ? f.IsInteger
            : t.IsExact ? f.IsInteger || f.IsExact && f.ExactScale <= t.ExactScale
            : t.IsNumeric ? f.IsNumeric
            : t.IsBinary ? f.IsBinary : f.Kind == t.Kind;
        return same ? e : new E($"tf('conv', {e.S}, '{t}')", t);
    }

    string Compare(E a, string op, E b)
    {
        if (a.T.IsDate || a.T.IsNumeric || a.T.Kind == K.Guid) b = Coerce(b, a.T);
        if (b.T.IsDate || b.T.IsNumeric || b.T.Kind == K.Guid) a = Coerce(a, b.T);
        bool text = (a.T.IsString || a.T.Kind == K.Null) && (b.T.IsString || b.T.Kind == K.Null) && (a.T.IsString || b.T.IsString);
        if (text && !a.S.Contains(" COLLATE ") && !b.S.Contains(" COLLATE ")) return $"({a.S}) COLLATE CI {op} {b.S}";
        return $"{a.S} {op} {b.S}";
    }

    E Binary(BinaryExpression b, Scope sc)
    {
        var l = Expr(b.FirstExpression, sc); var r = Expr(b.SecondExpression, sc);
        bool ls = l.T.IsString || l.T.Kind == K.Null, rs = r.T.IsString || r.T.Kind == K.Null;
        var op = b.BinaryExpressionType;
        if (op == BinaryExpressionType.Add && ls && rs && (l.T.IsString || r.T.IsString))
        {
            var t = SqlType.Higher(StrType(l.T.IsString ? l.T : r.T), StrType(r.T.IsString ? r.T : l.T));
            t = new SqlType(t.Kind, t.Len < 0 || l.T.Len < 0 || r.T.Len < 0 ? -1 : l.T.Len + r.T.Len);
            return new E($"({l.S} || {r.S})", t);
        }
        if ((op == BinaryExpressionType.Add || op == BinaryExpressionType.Subtract) && (l.T.IsDate || r.T.IsDate) && !(l.T.IsDate && r.T.IsDate))
        {
            var (d, n) = l.T.IsDate ? (l, r) : (r, l);
            return new E($"tf('dateadd', 'day', {(op == BinaryExpressionType.Subtract ? "-" : "")}({n.S}), {d.S})", d.T);
        }
        if (l.T.IsString && !l.IsLit) l = new E($"tf('conv', {l.S}, '{(r.T.IsNumeric ? r.T : SqlType.Float)}')", r.T.IsNumeric ? r.T : SqlType.Float);
        if (r.T.IsString && !r.IsLit) r = new E($"tf('conv', {r.S}, '{(l.T.IsNumeric ? l.T : SqlType.Float)}')", l.T.IsNumeric ? l.T : SqlType.Float);
        l = Coerce(l, r.T); r = Coerce(r, l.T);
        var rt = SqlType.Higher(l.T, r.T);
        if (rt.Kind == K.Bit) rt = SqlType.Int;
        string sym = op switch
        {
            BinaryExpressionType.Add => "+", BinaryExpressionType.Subtract => "-", BinaryExpressionType.Multiply => "*",
            BinaryExpressionType.Divide => "/", BinaryExpressionType.Modulo => "%", BinaryExpressionType.BitwiseAnd => "&",
            BinaryExpressionType.BitwiseOr => "|", _ => null
        };
        if (sym == null) return new E($"(({l.S}) | ({r.S})) - (({l.S}) & ({r.S}))", rt);
        if (rt.Kind == K.Decimal)
        {
            int p1 = l.T.Kind == K.Decimal ? l.T.Prec : 19, s1 = l.T.Kind == K.Decimal ? l.T.Scale : l.T.ExactScale;
            int p2 = r.T.Kind == K.Decimal ? r.T.Prec : 19, s2 = r.T.Kind == K.Decimal ? r.T.Scale : r.T.ExactScale;
            // Scales are capped at 12, division always reports precision 38, and multiplication
            // does not cap precision at 38. SQL Server uses its own precision and scale rules with
            // a 38-digit cap. For example, decimal(10,8) * decimal(10,8) gives decimal(21,12) here
            // but decimal(21,16) in SQL Server. Because the expression is then wrapped in round()
            // to that scale, the extra digits are lost here.
            rt = op switch
            {
                BinaryExpressionType.Multiply => SqlType.Dec(p1 + p2 + 1, Math.Min(s1 + s2, 12)),
                BinaryExpressionType.Divide => SqlType.Dec(38, Math.Min(Math.Max(6, s1 + p2 + 1), 12)),
                _ => SqlType.Dec(Math.Max(p1 - s1, p2 - s2) + Math.Max(s1, s2) + 1, Math.Max(s1, s2))
            };
        }
        string sql = $"({l.S} {sym} {r.S})";
        if (op == BinaryExpressionType.Divide) sql = $"tf('div', {l.S}, {r.S})";
        return new E(rt.IsExact ? $"round({sql}, {rt.ExactScale})" : sql, rt);
    }

    // ---------- functions ----------
    static string Part(ScalarExpression p) => p switch
    {
        ColumnReferenceExpression c => c.MultiPartIdentifier.Identifiers[^1].Value,
        IdentifierLiteral i => i.Value,
        StringLiteral s => s.Value,
        _ => throw new SqlError(155, "Invalid date part.")
    };

    E Function(FunctionCall f, Scope sc)
    {
        string name = f.FunctionName.Value.ToUpperInvariant();
        var ps = f.Parameters;
        if (f.OverClause != null) throw Unsupported(f.OverClause);
        E A(int i) => Expr(ps[i], sc);
        List<E> All() => ps.Select(p => Expr(p, sc)).ToList();
        string distinct = f.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "";
        E Tf(string fn, SqlType t, params E[] args) => new($"tf('{fn}'{string.Concat(args.Select(a => ", " + a.S))})", t);
        switch (name)
        {
            case "COUNT": case "COUNT_BIG":
                {
                    var t = name == "COUNT" ? SqlType.Int : SqlType.BigInt;
                    if (ps.Count == 1 && ps[0] is ColumnReferenceExpression c && c.ColumnType == ColumnType.Wildcard) return new E("count(*)", t);
                    return new E($"count({distinct}{A(0).S})", t);
                }
            case "SUM": case "AVG":
                {
                    var a = A(0); var t = a.T;
                    if (t.Kind is K.Bit or K.TinyInt or K.SmallInt) t = SqlType.Int;
                    if (t.Kind == K.Decimal) t = SqlType.Dec(38, name == "AVG" ? Math.Max(6, (int)t.Scale) : t.Scale);
                    if (t.Kind == K.SmallMoney) t = SqlType.Money;
                    string fn = name == "SUM" ? "sum" : "avg";
                    // A character or NULL-typed argument is summed or averaged as float. SQL
                    // Server rejects SUM and AVG over such operands.
                    if (t.IsString || t.Kind == K.Null) t = SqlType.Float;
                    string sql = $"{fn}({distinct}{a.S})";
                    return new E(t.IsExact ? $"round({sql}, {t.ExactScale})" : t.IsInteger && fn == "avg" ? $"CAST({sql} AS INTEGER)" : sql, t);
                }
            case "MIN": case "MAX": { var a = A(0); return new E($"{name.ToLowerInvariant()}({distinct}{a.S})", a.T); }
            case "ISNULL":
                {
                    var a = A(0); var b = A(1); var t = a.T.Kind == K.Null ? b.T : a.T;
                    return new E($"ifnull({a.S}, {(a.T.Kind == K.Null ? b : Coerce(Assign(b, t), t)).S})", t);
                }
            case "LEN": return Tf("len", SqlType.Int, A(0));
            case "DATALENGTH": return Tf("datalength", SqlType.Int, A(0));
            case "SUBSTRING": { var a = A(0); return new E($"substr({a.S}, {A(1).S}, {A(2).S})", StrType(a.T)); }
            case "UPPER": case "LOWER": case "LTRIM": case "RTRIM": case "TRIM": case "REVERSE":
                { var a = A(0); return Tf(name.ToLowerInvariant(), StrType(a.T), a); }
            case "REPLACE": return Tf("replace", SqlType.NVarCharMax, All().ToArray());
            case "CHARINDEX": return Tf("charindex", SqlType.Int, All().ToArray());
            case "PATINDEX": return Tf("patindex", SqlType.Int, All().ToArray());
            case "REPLICATE": return Tf("replicate", SqlType.NVarCharMax, All().ToArray());
            case "SPACE": return Tf("space", SqlType.NVarChar, A(0));
            case "STR": return Tf("str", new SqlType(K.VarChar, 10), All().ToArray());
            case "STUFF": return Tf("stuff", SqlType.NVarCharMax, All().ToArray());
            case "CONCAT": return Tf("concat", SqlType.NVarCharMax, All().ToArray());
            case "ISNUMERIC": return Tf("isnumeric", SqlType.Int, A(0));
            case "ISDATE": return Tf("isdate", SqlType.Int, A(0));
            case "ABS": { var a = A(0); return new E($"abs({a.S})", a.T); }
            case "SIGN": { var a = A(0); return new E($"sign({a.S})", a.T); }
            case "ROUND": { var a = A(0); return Tf("round", a.T, All().ToArray()); }
            case "FLOOR": case "CEILING": { var a = A(0); return Tf(name.ToLowerInvariant(), a.T.Kind == K.Decimal ? SqlType.Dec(a.T.Prec, 0) : a.T, a); }
            // A decimal or money base gives float here, whereas SQL Server's POWER keeps a decimal
            // or money base's type.
            case "POWER": { var a = A(0); return Tf("power", a.T.IsInteger ? a.T : SqlType.Float, a, A(1)); }
            case "SQRT": case "EXP": case "LOG": case "LOG10": case "RAND": case "PI": return Tf(name.ToLowerInvariant(), SqlType.Float, All().ToArray());
            case "GETDATE": case "SYSDATETIME": case "GETUTCDATE": case "SYSUTCDATETIME": case "CURRENT_TIMESTAMP":
                // SYSDATETIME and SYSUTCDATETIME are typed datetime like GETDATE. In SQL Server
                // they return datetime2(7).
                return Tf(name.Contains("UTC") ? "getutcdate" : "getdate", SqlType.DateTime);
            case "DATEADD": { var d = Coerce(A(2), SqlType.DateTime); return new E($"tf('dateadd', '{Part(ps[0])}', {A(1).S}, {d.S})", d.T.IsDate ? d.T : SqlType.DateTime); }
            case "DATEDIFF": return new E($"tf('datediff', '{Part(ps[0])}', {Coerce(A(1), SqlType.DateTime).S}, {Coerce(A(2), SqlType.DateTime).S})", SqlType.Int);
            case "DATEPART": return new E($"tf('datepart', '{Part(ps[0])}', {Coerce(A(1), SqlType.DateTime).S})", SqlType.Int);
            case "DATENAME": return new E($"tf('datename', '{Part(ps[0])}', {Coerce(A(1), SqlType.DateTime).S})", SqlType.NVarChar);
            case "YEAR": case "MONTH": case "DAY": return new E($"tf('datepart', '{name.ToLowerInvariant()}', {Coerce(A(0), SqlType.DateTime).S})", SqlType.Int);
            case "EOMONTH": return Tf("eomonth", new SqlType(K.Date), Coerce(A(0), SqlType.DateTime));
            case "NEWID": return Tf("newid", new SqlType(K.Guid));
            case "SCOPE_IDENTITY": return new E(Bind("@s_ident", s.Identity), SqlType.Ident);
            case "IDENT_CURRENT": return Tf("identcurrent", SqlType.Ident, A(0));
            case "OBJECT_ID": return Tf("objectid", SqlType.Int, A(0));
            // The result is typed nvarchar, while SQL Server's SERVERPROPERTY returns sql_variant.
            case "SERVERPROPERTY": return Tf("serverproperty", SqlType.NVarChar, A(0));
            // DB_NAME and DB_ID ignore any argument and always name this one database. In SQL
            // Server, DB_NAME(1) gives master and an unknown name makes DB_ID return NULL.
            case "DB_NAME": return Const(Database.Name, SqlType.NVarChar);
            case "DB_ID": return Const(5L, new SqlType(K.SmallInt));
            case "USER_NAME": case "SUSER_SNAME": case "SUSER_NAME": case "SYSTEM_USER": case "CURRENT_USER":
                // Only the SUSER functions return the session's user. SYSTEM_USER is answered with
                // 'dbo' here, though SQL Server returns the login name for it.
                return Const(name.StartsWith("SUSER") ? s.User : "dbo", SqlType.NVarChar);
            case "HOST_NAME": return Const(Environment.MachineName, SqlType.NVarChar);
            // APP_NAME is always empty here. SQL Server returns the application name the client
            // sent at login.
            case "APP_NAME": return Const("", SqlType.NVarChar);
            case "ERROR_MESSAGE": return Const(s.LastErrorMessage, SqlType.NVarChar);
            case "ERROR_NUMBER": return Const((long)s.LastError, SqlType.Int);
        }
        throw new SqlError(195, $"'{f.FunctionName.Value}' is not a recognized built-in function name.");
    }

    // ---------- predicates ----------
    public string Bool(BooleanExpression b, Scope sc)
    {
        switch (b)
        {
            case BooleanComparisonExpression c:
                {
                    string op = c.ComparisonType switch
                    {
                        BooleanComparisonType.Equals => "=", BooleanComparisonType.GreaterThan => ">", BooleanComparisonType.LessThan => "<",
                        BooleanComparisonType.GreaterThanOrEqualTo or BooleanComparisonType.NotLessThan => ">=",
                        BooleanComparisonType.LessThanOrEqualTo or BooleanComparisonType.NotGreaterThan => "<=",
                        BooleanComparisonType.NotEqualToBrackets or BooleanComparisonType.NotEqualToExclamation => "<>",
                        _ => throw Unsupported(c)
                    };
                    return Compare(Expr(c.FirstExpression, sc), op, Expr(c.SecondExpression, sc));
                }
            case BooleanBinaryExpression bb:
                return "(" + Bool(bb.FirstExpression, sc) + (bb.BinaryExpressionType == BooleanBinaryExpressionType.And ? " AND " : " OR ") + Bool(bb.SecondExpression, sc) + ")";
            case BooleanNotExpression n: return "NOT (" + Bool(n.Expression, sc) + ")";
            case BooleanParenthesisExpression p: return "(" + Bool(p.Expression, sc) + ")";
            case BooleanIsNullExpression isn: return Expr(isn.Expression, sc).S + (isn.IsNot ? " IS NOT NULL" : " IS NULL");
            case BooleanTernaryExpression t:
                {
                    var a = Expr(t.FirstExpression, sc); var lo = Expr(t.SecondExpression, sc); var hi = Expr(t.ThirdExpression, sc);
                    string r = "(" + Compare(a, ">=", lo) + " AND " + Compare(a, "<=", hi) + ")";
                    return t.TernaryExpressionType == BooleanTernaryExpressionType.NotBetween ? "NOT " + r : r;
                }
            case InPredicate ip:
                {
                    var a = Expr(ip.Expression, sc);
                    string not = ip.NotDefined ? " NOT" : "";
                    string lhs = a.T.IsString ? "(" + a.S + ") COLLATE CI" : a.S;
                    if (ip.Subquery != null) return $"{lhs}{not} IN ({Query(ip.Subquery.QueryExpression, sc).Sql})";
                    return $"{lhs}{not} IN ({string.Join(", ", ip.Values.Select(v => Coerce(Expr(v, sc), a.T).S))})";
                }
            case LikePredicate lp:
                {
                    var a = Expr(lp.FirstExpression, sc); var p = Expr(lp.SecondExpression, sc);
                    string esc = lp.EscapeExpression == null ? "" : ", " + Expr(lp.EscapeExpression, sc).S;
                    return $"{(lp.NotDefined ? "NOT " : "")}tf('like', {a.S}, {p.S}{esc})";
                }
            case ExistsPredicate ex: return "EXISTS (" + Query(ex.Subquery.QueryExpression, sc).Sql + ")";
            case SubqueryComparisonPredicate sp:
                {
                    var a = Expr(sp.Expression, sc); var q = Query(sp.Subquery.QueryExpression, sc);
                    string op = sp.ComparisonType switch { BooleanComparisonType.Equals => "=", BooleanComparisonType.GreaterThan => ">", BooleanComparisonType.LessThan => "<", BooleanComparisonType.GreaterThanOrEqualTo => ">=", BooleanComparisonType.LessThanOrEqualTo => "<=", _ => "<>" };
                    string inner = $"SELECT 1 FROM ({q.Sql}) AS _s WHERE {(sp.SubqueryComparisonPredicateType == SubqueryComparisonPredicateType.All ? "NOT " : "")}({a.S} {op} _s.{Q(q.Cols[0].Name)})";
                    return sp.SubqueryComparisonPredicateType == SubqueryComparisonPredicateType.All ? $"NOT EXISTS ({inner})" : $"EXISTS ({inner})";
                }
        }
        throw Unsupported(b);
    }
}
