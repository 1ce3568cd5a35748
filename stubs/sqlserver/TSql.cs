// Stand-in for SQL Server (TDS to PostgreSQL), used because no SQL Server can be had here.
// T-SQL batches: split into statements, translated to PostgreSQL, variables and IF/ELSE run here.
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using Npgsql;

namespace SqlStandIn;

record T(string S, char K)
{
    public string L => K == 'w' ? S.ToLowerInvariant() : S;
}
record Raw(string S);
class Node { public char K; public List<T> T; public Node A, B; public List<Node> Body; }

partial class Session : IDisposable
{
    public readonly NpgsqlConnection C;
    readonly string db;
    Dictionary<string, object> V = new();
    Dictionary<string, string> Ty = new();
    List<object> P = new();
    Tw W;
    long lastCount;
    public string LastSql;
    static readonly HashSet<string> Ready = new();
    static readonly ConcurrentDictionary<string, string> Pks = new();

    /// <summary>
    /// scope_identity here returns lastval(), the last sequence value the session produced in any
    /// scope. SQL Server's SCOPE_IDENTITY limits this to the current scope, so an insert done by a
    /// trigger can make the two differ.
    /// </summary>
    const string Setup = """
        create schema if not exists dbo;
        create extension if not exists citext;
        create or replace function dbo.getdate() returns timestamp language sql as 'select localtimestamp(3)';
        create or replace function dbo.scope_identity() returns numeric language plpgsql as 'begin return lastval(); exception when others then return null; end';
        create or replace function dbo.newid() returns uuid language sql as 'select gen_random_uuid()';
        create or replace function dbo.datediff(u text, a timestamp, b timestamp) returns int language sql as $$ select (case u
          when 'year' then extract(year from b) - extract(year from a)
          when 'month' then (extract(year from b) - extract(year from a)) * 12 + extract(month from b) - extract(month from a)
          when 'day' then b::date - a::date
          else extract(epoch from date_trunc(u, b) - date_trunc(u, a)) / (case u when 'hour' then 3600 when 'minute' then 60 else 1 end) end)::int $$;
        create or replace function dbo.dateadd(u text, n int, d timestamp) returns timestamp language sql as $$ select d + (n || ' ' || u)::interval $$;
        do $$ begin if not exists (select from pg_operator where oprname = '+' and oprleft = 'text'::regtype and oprright = 'text'::regtype)
          then create operator dbo.+ (leftarg = text, rightarg = text, function = textcat); end if; end $$;
        """;

    public Session(string database, string user, string password)
    {
        db = database;
        var cs = new NpgsqlConnectionStringBuilder
        {
            Host = Program.PgHost, Port = 5432, Database = database, Username = user, Password = password,
            Pooling = false, SearchPath = "public,dbo", CommandTimeout = 0,
        };
        C = new NpgsqlConnection(cs.ConnectionString);
        C.Open();
        var tz = TimeZoneInfo.Local.Id;
        Sql("set datestyle = 'ISO, MDY'" + (tz.Contains('/') || tz == "UTC" ? $"; set timezone = '{tz}'" : ""));
        lock (Ready)
            if (!Ready.Contains(db)) { Sql(Setup); C.ReloadTypes(); Ready.Add(db); }
    }
    public void Dispose() => C.Dispose();
    void Sql(string s) { using var c = new NpgsqlCommand(s, C); c.ExecuteNonQuery(); }

    public void Run(string sql, Dictionary<string, object> ps, Tw w)
    {
        if (Program.Log) Console.Error.WriteLine("batch: " + sql);
        V = ps ?? new(); Ty = new(); W = w;
        var st = Split(Lex(sql));
        for (int i = 0; i < st.Count;) Exec(Parse(st, ref i));
    }

    // ---- lexing, splitting, parsing
    static List<T> Lex(string s)
    {
        var r = new List<T>();
        for (int i = 0, n = s.Length; i < n;)
        {
            char c = s[i]; int st = i;
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
            if (c == '/' && i + 1 < n && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? n : e + 2; continue; }
            if (c is 'N' or 'n' && i + 1 < n && s[i + 1] == '\'') { c = '\''; st = ++i; }
            if (c == '\'')
            {
                for (i++; i < n; i++) if (s[i] == '\'') { if (i + 1 < n && s[i + 1] == '\'') i++; else break; }
                i = Math.Min(i + 1, n); r.Add(new(s[st..i], 's')); continue;
            }
            if (c is '[' or '"')
            {
                int e = s.IndexOf(c == '[' ? ']' : '"', i + 1); if (e < 0) e = n;
                r.Add(new(s[(i + 1)..e].ToLowerInvariant(), 'q')); i = e + 1; continue;
            }
            if (c == '@' || c == '_' || c == '#' || char.IsLetter(c))
            {
                for (i++; i < n && (char.IsLetterOrDigit(s[i]) || s[i] is '_' or '@' or '#' or '$'); i++) ;
                r.Add(c == '@' ? new(s[st..i].ToLowerInvariant(), 'v') : new(s[st..i], 'w')); continue;
            }
            if (char.IsDigit(c) || c == '.' && i + 1 < n && char.IsDigit(s[i + 1]))
            {
                for (i++; i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '.'); i++) ;
                r.Add(new(s[st..i], 'n')); continue;
            }
            var two = i + 1 < n ? s.Substring(i, 2) : "";
            if (two is "<>" or "!=" or "<=" or ">=" or "!<" or "!>" or "::") { r.Add(new(two, 'p')); i += 2; continue; }
            r.Add(new(c.ToString(), 'p')); i++;
        }
        return r;
    }

    static readonly HashSet<string> Starters = new() { "select", "insert", "update", "delete", "declare", "set", "if", "begin", "end", "else",
        "truncate", "dbcc", "create", "drop", "alter", "exec", "execute", "print", "return", "use", "grant" };

    static List<List<T>> Split(List<T> t)
    {
        var res = new List<List<T>>(); var cur = new List<T>();
        if (t.Count > 1 && t[0].L is "create" or "alter" && t[1].L is "function" or "view" or "procedure" or "proc" or "trigger") { res.Add(t); return res; }
        void Flush() { if (cur.Count > 0) res.Add(cur); cur = new(); }
        int d = 0, cs = 0;
        foreach (var x in t)
        {
            var l = x.L;
            if (x.S == "(") d++; else if (x.S == ")") d--;
            if (d == 0 && x.K == 'w')
            {
                if (l == "case") cs++;
                else if (cs > 0 && l is "end" or "else") { if (l == "end") cs--; cur.Add(x); continue; }
                else if (Starters.Contains(l) && cur.Count > 0 && !Cont(cur, l)) Flush();
            }
            if (d == 0 && x.S == ";") { Flush(); continue; }
            cur.Add(x);
            if (d == 0 && cur.Count == 1 && l is "begin" or "end" or "else") Flush();
        }
        Flush();
        return res;
    }
    static bool Cont(List<T> c, string l)
    {
        string f = c[0].L, p = c[^1].L;
        if (l == "select") return p is "union" or "all" or "except" or "intersect" || f == "insert" && !c.Any(x => x.L is "values" or "select");
        return l == "set" && f == "update" && !c.Any(x => x.L == "set");
    }

    static Node Parse(List<List<T>> s, ref int i)
    {
        var t = s[i++]; var l = t[0].L;
        if (l == "begin" && t.Count == 1)
        {
            var n = new Node { K = 'b', Body = new() };
            while (i < s.Count && !(s[i].Count == 1 && s[i][0].L == "end")) n.Body.Add(Parse(s, ref i));
            i++; return n;
        }
        if (l == "if")
        {
            var n = new Node { K = 'i', T = t.GetRange(1, t.Count - 1) };
            if (i < s.Count) n.A = Parse(s, ref i);
            if (i < s.Count && s[i][0].L == "else") { i++; if (i < s.Count) n.B = Parse(s, ref i); }
            return n;
        }
        return new Node { K = 's', T = t };
    }

    // ---- execution
    static T R(string s) => new(s, 'r');
    static List<T> Wrap(string a, IEnumerable<T> e, string b) => [R(a), .. e, R(b)];

    void Exec(Node n)
    {
        if (n == null) return;
        if (n.K == 'b') foreach (var c in n.Body) Exec(c);
        else if (n.K == 'i') Exec(Convert.ToInt32(Scalar(Tr(Wrap("select case when", n.T, "then 1 else 0 end")))) == 1 ? n.A : n.B);
        else Stmt(n.T);
    }

    void Stmt(List<T> t)
    {
        var l = t[0].L;
        switch (l)
        {
            case "declare": Declare(t); return;
            case "set":
                // Only SET with a variable does anything here. Session options such as SET NOCOUNT
                // ON are ignored, so row counts are still reported, whereas SQL Server applies the
                // option.
                if (t.Count > 3 && t[1].K == 'v') V[t[1].S] = Eval(t.GetRange(3, t.Count - 3), TypeOf(t[1].S));
                return;
            // PRINT, USE and RETURN do nothing in this stub. SQL Server sends PRINT text as a
            // message, switches database on USE, and ends the batch at RETURN, while here the
            // statements after RETURN still run.
            case "print": case "end": case "else": case "use": case "return": return;
            case "dbcc":
                // Only DBCC commands starting with shrink have an effect, and here that effect is
                // a PostgreSQL vacuum. Every other DBCC command is skipped, whereas SQL Server
                // runs it.
                if (t.Any(x => x.L.StartsWith("shrink"))) Query("vacuum");
                return;
            // Only the expression after the function's first RETURN is kept, as a PostgreSQL SQL
            // function. SQL Server also runs any statements in a multi-statement body, and these
            // are dropped here.
            case "create" when t.Count > 2 && t[1].L == "function": CreateFunction(t); return;
        }
        if (l == "select" && t.Count > 2 && t[1].K == 'v' && t[2].S == "=") { AssignSelect(t); return; }
        if (l == "delete" && t.Count > 1 && t[1].L != "from") t.Insert(1, R("from"));
        if (l == "insert" && t.Count > 1 && t[1].L != "into") t.Insert(1, R("into"));
        bool ddl = l is "create" or "alter" or "drop";
        var sql = Tr(t, l == "select" ? Hint(t) : null, ddl);
        if (l == "truncate") sql += " restart identity";
        Query(sql, l == "select");
        if (ddl) Pks.Clear();
    }

    void Declare(List<T> t)
    {
        foreach (var part in SplitCommas(t, 1, t.Count))
        {
            if (part.Count < 2 || part[0].K != 'v') continue;
            var name = part[0].S; int k = part[1].L == "as" ? 2 : 1;
            Ty[name] = MapType(part[k].L, false) ?? part[k].L;
            V[name] = null;
            int eq = part.FindIndex(x => x.S == "=");
            if (eq > 0) V[name] = Eval(part.GetRange(eq + 1, part.Count - eq - 1), Ty[name]);
        }
    }
    static List<List<T>> SplitCommas(List<T> t, int from, int to)
    {
        var res = new List<List<T>> { new() }; int d = 0;
        for (int i = from; i < to; i++)
        {
            if (t[i].S == "(") d++; else if (t[i].S == ")") d--;
            if (d == 0 && t[i].S == ",") res.Add(new()); else res[^1].Add(t[i]);
        }
        return res;
    }
    string TypeOf(string v) => Ty.TryGetValue(v, out var y) ? y : V.GetValueOrDefault(v) switch
    {
        int => "int", long => "bigint", short => "smallint", double => "float8", float => "real", decimal => "numeric",
        DateTime => "timestamp", byte[] => "bytea", _ => "text",
    };
    object Eval(List<T> e, string type) => Scalar(Tr([R("select ("), .. e, R(")::" + type)]));

    // select @a = expr, @b = @b + expr from ...: the query runs in PostgreSQL, the assignments row by row here.
    void AssignSelect(List<T> t)
    {
        int d = 0, from = t.Count;
        for (int i = 1; i < t.Count; i++)
        {
            if (t[i].S == "(") d++; else if (t[i].S == ")") d--;
            if (d == 0 && t[i].L == "from" && t[i].K == 'w') { from = i; break; }
        }
        var q = new List<T> { R("select") }; var names = new List<string>(); var acc = new List<bool>();
        foreach (var it in SplitCommas(t, 1, from))
        {
            string v = it[0].S; var e = it.GetRange(2, it.Count - 2);
            bool a = e.Count > 2 && e[0].S == v && e[1].S == "+";
            if (a) e = e.GetRange(2, e.Count - 2);
            if (names.Count > 0) q.Add(R(","));
            q.AddRange(Wrap("(", e, ")::" + TypeOf(v)));
            names.Add(v); acc.Add(a);
        }
        q.AddRange(t.Skip(from));
        using var cmd = Cmd(Tr(q, Hint(t)));
        using var r = cmd.ExecuteReader();
        while (r.Read())
            for (int j = 0; j < names.Count; j++)
            {
                var val = r.IsDBNull(j) ? null : r.GetValue(j);
                V[names[j]] = acc[j] ? Add(V[names[j]], val) : val;
            }
    }
    static object Add(object a, object b) => a == null || b == null ? null : a switch
    {
        string s => s + Convert.ToString(b, CultureInfo.InvariantCulture),
        int i => i + Convert.ToInt32(b),
        long i => i + Convert.ToInt64(b),
        double f => f + Convert.ToDouble(b),
        _ => Convert.ToDecimal(a) + Convert.ToDecimal(b),
    };

    // create function f(@p type) returns type as begin return (expr) end  ->  a PostgreSQL SQL function
    void CreateFunction(List<T> t)
    {
        int i = 2; var name = new StringBuilder();
        for (; t[i].S != "("; i++) name.Append(t[i].K == 'q' ? t[i].S : t[i].L);
        var save = V; V = new(); var args = new List<string>();
        for (int d = 1; ; )
        {
            var x = t[++i];
            if (x.S == "(") d++; else if (x.S == ")" && --d == 0) break;
            if (x.K == 'v') { V[x.S] = new Raw("$" + (args.Count + 1)); args.Add(MapType(t[i + 1].L, false) ?? t[i + 1].L); }
        }
        var rt = t[i + 2].L; rt = MapType(rt, false) ?? rt;
        int ret = t.FindIndex(x => x.L == "return"), end = t[^1].L == "end" ? t.Count - 1 : t.Count;
        try
        {
            var body = Tr(t.GetRange(ret + 1, end - ret - 1));
            Query($"create or replace function {name}({string.Join(",", args)}) returns {rt} language sql as $f$ select ({body})::{rt} $f$");
        }
        finally { V = save; }
    }

    NpgsqlCommand Cmd(string sql)
    {
        LastSql = sql;
        var c = new NpgsqlCommand(sql, C);
        foreach (var v in P) c.Parameters.Add(new NpgsqlParameter { Value = v });
        return c;
    }
    object Scalar(string sql)
    {
        using var c = Cmd(sql);
        var v = c.ExecuteScalar();
        return v is DBNull ? null : v;
    }
    void Query(string sql, bool select = false)
    {
        using var cmd = Cmd(sql);
        using var r = cmd.ExecuteReader();
        if (r.FieldCount > 0)
        {
            var rows = new List<object[]>();
            while (r.Read())
            {
                var a = new object[r.FieldCount];
                for (int i = 0; i < a.Length; i++) a[i] = r.IsDBNull(i) ? null : r.GetValue(i);
                rows.Add(a);
            }
            W.Result(r, rows);
            W.Done(0x11, lastCount = rows.Count, 0xC1);
        }
        else
        {
            r.Close();
            if (r.RecordsAffected >= 0) W.Done(0x11, lastCount = r.RecordsAffected, select ? 0xC1 : 0);
            else W.Done(0x01, 0);
        }
    }
}
