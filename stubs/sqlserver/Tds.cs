// Stand-in for SQL Server (TDS to PostgreSQL), used because no SQL Server can be had here.
// TDS 7.4 server side: pre-login, LOGIN7, SQL batch, RPC (sp_executesql) and the result tokens.
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using Npgsql;

namespace SqlStandIn;

class Rd
{
    readonly byte[] b; public int p;
    public Rd(byte[] d, int pos) { b = d; p = pos; }
    /// <summary>
    /// D3 below counts days from 0001-01-01 and D1900 from 1900-01-01, as the TDS date and datetime
    /// types do.
    /// </summary>
    public int U8() => b[p++];
    public int U16() { p += 2; return BitConverter.ToUInt16(b, p - 2); }
    public short I16() { p += 2; return BitConverter.ToInt16(b, p - 2); }
    public int I32() { p += 4; return BitConverter.ToInt32(b, p - 4); }
    public long I64() { p += 8; return BitConverter.ToInt64(b, p - 8); }
    public byte[] Bytes(int n) { p += n; return b[(p - n)..p]; }
    public string Ucs(int n) => Encoding.Unicode.GetString(Bytes(2 * n));
    public bool More => p < b.Length && b[p] != 0x80 && b[p] != 0xFF;
    static readonly DateTime D1900 = new(1900, 1, 1);
    DateTime D3() { int d = b[p] | b[p + 1] << 8 | b[p + 2] << 16; p += 3; return DateTime.MinValue.AddDays(d); }
    byte[] Plp()
    {
        if (I64() == -1) return null;
        var ms = new MemoryStream();
        for (int l; (l = I32()) != 0; p += l) ms.Write(b, p, l);
        return ms.ToArray();
    }
    static string Txt(int t, byte[] v) => v == null || t == 0xA5 || t == 0xAD || t == 0x22 ? null
        : t is 0xE7 or 0xEF or 0x63 ? Encoding.Unicode.GetString(v) : Encoding.Latin1.GetString(v);

    public object Param()
    {
        int t = U8(), l;
        switch (t)
        {
            case 0x30: return U8();
            case 0x34: return (int)I16();
            case 0x38: return I32();
            case 0x7F: return I64();
            case 0x32: return U8() != 0;
            case 0x3E: return BitConverter.Int64BitsToDouble(I64());
            case 0x3B: return BitConverter.Int32BitsToSingle(I32());
            case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24:
                U8(); l = U8();
                if (l == 0) return null;
                if (t == 0x26) return l == 8 ? I64() : (object)(l == 1 ? U8() : l == 2 ? I16() : I32());
                if (t == 0x68) return U8() != 0;
                if (t == 0x6D) return l == 4 ? (object)BitConverter.Int32BitsToSingle(I32()) : BitConverter.Int64BitsToDouble(I64());
                if (t == 0x24) return new Guid(Bytes(16));
                if (l == 4) return D1900.AddDays(U16()).AddMinutes(U16());
                int days = I32(); return D1900.AddDays(days).AddMilliseconds(Math.Round((uint)I32() * 10 / 3.0));
            case 0x6A: case 0x6C:
                U8(); U8(); int sc = U8(); l = U8();
                if (l == 0) return null;
                bool neg = U8() == 0; var m = new int[4];
                for (int i = 0; i < l - 1; i++) m[i / 4] |= b[p++] << (8 * (i % 4));
                return new decimal(m[0], m[1], m[2], neg, (byte)sc);
            case 0x28: return U8() == 0 ? null : D3();
            case 0x2A:
                sc = U8(); l = U8();
                if (l == 0) return null;
                long tm = 0;
                for (int i = 0; i < l - 3; i++) tm |= (long)b[p++] << (8 * i);
                return D3().AddTicks(tm * (long)Math.Pow(10, 7 - sc));
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                int ml = U16();
                if (t != 0xA5 && t != 0xAD) p += 5;
                byte[] v;
                if (ml == 0xFFFF) v = Plp(); else { l = U16(); v = l == 0xFFFF ? null : Bytes(l); }
                return Txt(t, v) ?? (object)v;
            case 0x22: case 0x23: case 0x63:
                I32(); if (t != 0x22) p += 5;
                l = I32(); v = l == -1 ? null : Bytes(l);
                return Txt(t, v) ?? (object)v;
        }
        // A parameter of any TDS type not handled above aborts the whole RPC with an error, where
        // SQL Server would accept it.
        throw new NotSupportedException($"parameter type 0x{t:x2} is not supported");
    }
}

class Tw
{
    public readonly MemoryStream M = new();
    readonly BinaryWriter B;
    long last = -1;
    public int DoneTok = 0xFD;
    public Tw() { B = new BinaryWriter(M); }
    public void U8(int v) => B.Write((byte)v);
    public void U16(int v) => B.Write((ushort)v);
    public void I32(int v) => B.Write(v);
    void Str(string s) => B.Write(Encoding.Unicode.GetBytes(s));
    public void BV(string s) { if (s.Length > 255) s = s[..255]; U8(s.Length); Str(s); }
    static readonly byte[] Coll = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    public void Done(int st, long n, int cmd = 0, int tok = 0)
    {
        U8(tok == 0 ? DoneTok : tok); last = M.Position; U16(st); U16(cmd); B.Write(n);
    }
    public void Finish(bool rpc, bool err)
    {
        if (rpc) { if (!err) { U8(0x79); I32(0); } Done(err ? 2 : 0, 0, 0, 0xFE); }
        else if (err || last < 0) Done(err ? 2 : 0, 0);
        else M.GetBuffer()[last] &= 0xFE;
    }
    public void Error(int num, int cls, string msg)
    {
        if (msg.Length > 4000) msg = msg[..4000];
        U8(0xAA); U16(4 + 1 + 1 + 2 + 2 * msg.Length + 1 + 8 + 1 + 4);
        // The server name, procedure name and line number in this token are fixed, whereas SQL
        // Server reports its own name and the procedure and line where the error arose.
        I32(num); U8(1); U8(cls); U16(msg.Length); Str(msg); BV("edocsql"); BV(""); I32(1);
    }
    public void Env(int type, string nw, string old) { U8(0xE3); U16(3 + 2 * (nw.Length + old.Length)); U8(type); BV(nw); BV(old); }
    public void Login(string db, int psize)
    {
        Env(1, db, "master");
        U8(0xE3); U16(8); U8(7); U8(5); B.Write(Coll); U8(0);
        Env(2, "us_english", "");
        const string prog = "Microsoft SQL Server";
        U8(0xAD); U16(10 + 2 * prog.Length); U8(1); B.Write(new byte[] { 0x74, 0, 0, 4 }); BV(prog); B.Write(new byte[] { 15, 0, 7, 0xD0 });
        Env(4, psize.ToString(), "4096");
        Done(0, 0);
    }

    static string Txt(object v) => v as string ?? Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
    static readonly Dictionary<Type, char> Kinds = new()
    {
        [typeof(int)] = 'I', [typeof(long)] = 'L', [typeof(short)] = 'H', [typeof(double)] = 'F', [typeof(float)] = 'R', [typeof(bool)] = 'B',
        [typeof(decimal)] = 'N', [typeof(DateTime)] = 'D', [typeof(DateTimeOffset)] = 'D', [typeof(Guid)] = 'G', [typeof(byte[])] = 'X',
    };

    public void Result(NpgsqlDataReader r, List<object[]> rows)
    {
        int n = r.FieldCount; var k = new char[n]; var sc = new int[n];
        U8(0x81); U16(n);
        for (int i = 0; i < n; i++)
        {
            Type ft; try { ft = r.GetFieldType(i); } catch { ft = typeof(string); }
            k[i] = Kinds.TryGetValue(ft, out var c) ? c : 'S';
            // Decimal columns are declared as precision 38 with the largest scale found among the
            // buffered rows. Text columns are declared as nvarchar 4000 or nvarchar max according
            // to what the rows hold. SQL Server instead takes precision, scale and length from the
            // column's declared type.
            if (k[i] == 'N') sc[i] = rows.Select(x => x[i] is decimal d ? d.Scale : 0).DefaultIfEmpty(0).Max();
            if (k[i] == 'S' && rows.Any(x => x[i] != null && Txt(x[i]).Length > 4000)) k[i] = 'P';
            I32(0); U16(1);
            switch (k[i])
            {
                case 'I': U8(0x26); U8(4); break;
                case 'L': U8(0x26); U8(8); break;
                case 'H': U8(0x26); U8(2); break;
                case 'F': U8(0x6D); U8(8); break;
                case 'R': U8(0x6D); U8(4); break;
                case 'B': U8(0x68); U8(1); break;
                case 'G': U8(0x24); U8(16); break;
                case 'D': U8(0x6F); U8(8); break;
                case 'N': U8(0x6C); U8(17); U8(38); U8(sc[i]); break;
                case 'X': U8(0xA5); U16(0xFFFF); break;
                default: U8(0xE7); U16(k[i] == 'P' ? 0xFFFF : 8000); B.Write(Coll); break;
            }
            var name = r.GetName(i);
            BV(name == "?column?" ? "" : name);
        }
        foreach (var row in rows)
        {
            U8(0xD1);
            for (int i = 0; i < n; i++) Val(k[i], sc[i], row[i]);
        }
    }

    void Val(char k, int sc, object v)
    {
        if (k == 'S') { if (v == null) U16(0xFFFF); else { var s = Txt(v); U16(2 * s.Length); Str(s); } return; }
        if (k is 'P' or 'X')
        {
            if (v == null) { B.Write(-1L); return; }
            var b = v as byte[] ?? Encoding.Unicode.GetBytes(Txt(v));
            B.Write((long)b.Length);
            if (b.Length > 0) { I32(b.Length); B.Write(b); }
            I32(0); return;
        }
        if (v == null) { U8(0); return; }
        switch (k)
        {
            case 'I': U8(4); I32((int)v); break;
            case 'L': U8(8); B.Write((long)v); break;
            case 'H': U8(2); B.Write((short)v); break;
            case 'F': U8(8); B.Write((double)v); break;
            case 'R': U8(4); B.Write((float)v); break;
            case 'B': U8(1); U8((bool)v ? 1 : 0); break;
            case 'G': U8(16); B.Write(((Guid)v).ToByteArray()); break;
            case 'D':
                var dt = v is DateTimeOffset o ? o.LocalDateTime : (DateTime)v;
                if (dt.Kind == DateTimeKind.Utc) dt = dt.ToLocalTime();
                var t = (long)Math.Round(dt.TimeOfDay.Ticks * 3 / 100000.0);
                int days = (int)(dt.Date - new DateTime(1900, 1, 1)).TotalDays;
                if (t >= 25920000) { days++; t = 0; }
                U8(8); I32(days); I32((int)t); break;
            case 'N':
                var bits = decimal.GetBits((decimal)v);
                var m = ((BigInteger)(uint)bits[2] << 64 | (BigInteger)(uint)bits[1] << 32 | (uint)bits[0]) * BigInteger.Pow(10, sc - ((bits[3] >> 16) & 0xFF));
                var mb = new byte[16]; var a = m.ToByteArray(); Array.Copy(a, mb, Math.Min(16, a.Length));
                U8(17); U8(bits[3] < 0 ? 0 : 1); B.Write(mb); break;
        }
    }
}

class TdsConn
{
    readonly TcpClient cl; readonly Stream s; readonly Stream o; int psize = 4096; Session ses;
    public TdsConn(TcpClient c) { cl = c; s = c.GetStream(); o = new BufferedStream(s, 65536); }

    bool Fill(byte[] b)
    {
        for (int n = 0, r; n < b.Length; n += r) if ((r = s.Read(b, n, b.Length - n)) <= 0) return false;
        return true;
    }
    (int, byte[]) Read()
    {
        var ms = new MemoryStream(); var h = new byte[8];
        while (true)
        {
            if (!Fill(h)) return (-1, null);
            var d = new byte[(h[2] << 8 | h[3]) - 8];
            if (!Fill(d)) return (-1, null);
            ms.Write(d);
            if ((h[1] & 1) != 0) return (h[0], ms.ToArray());
        }
    }
    void Send(Tw w)
    {
        var d = w.M.GetBuffer(); int n = (int)w.M.Length, at = 0, max = psize - 8; byte id = 1;
        do
        {
            int c = Math.Min(max, n - at);
            o.Write(new byte[] { 4, (byte)(at + c >= n ? 1 : 0), (byte)((c + 8) >> 8), (byte)(c + 8), 0, 0x33, id++, 0 });
            o.Write(d, at, c); at += c;
        } while (at < n);
        o.Flush();
    }

    public void Run()
    {
        try
        {
            var (t, d) = Read();
            if (t == 18)
            {
                var w = new Tw();
                w.M.Write(new byte[] { 0, 0, 26, 0, 6, 1, 0, 32, 0, 1, 2, 0, 33, 0, 1, 3, 0, 34, 0, 0, 4, 0, 34, 0, 1, 0xFF, 15, 0, 0x07, 0xD0, 0, 0, 2, 0, 0 });
                Send(w);
                (t, d) = Read();
            }
            if (t != 16 || !Login(d)) return;
            while (true)
            {
                (t, d) = Read();
                if (t < 0) break;
                var w = new Tw();
                // Only batches (1) and RPCs (3) do any work. Every other message type gets an
                // empty DONE, flagged as an attention acknowledgement for type 6, so a
                // transaction-manager request changes nothing here, unlike in SQL Server, which
                // acts on it.
                if (t == 1) Exec(w, false, () => ses.Run(Encoding.Unicode.GetString(d, BitConverter.ToInt32(d, 0), d.Length - BitConverter.ToInt32(d, 0)), null, w));
                else if (t == 3) { w.DoneTok = 0xFF; Exec(w, true, () => Rpc(d, w)); }
                else w.Done(t == 6 ? 0x20 : 0, 0);
                Send(w);
            }
        }
        catch (Exception e) when (e is IOException or SocketException or ObjectDisposedException) { }
        catch (Exception e) { Console.Error.WriteLine("connection: " + e); }
        finally { ses?.Dispose(); cl.Close(); }
    }

    void Exec(Tw w, bool rpc, Action a)
    {
        bool err = false;
        try { a(); }
        catch (Exception e)
        {
            err = true;
            var msg = e is PostgresException pe ? pe.MessageText : e.Message;
            Console.Error.WriteLine($"error: {msg}\n  sql: {ses.LastSql}");
            // Every failure goes out as number 50000, 50001 or 137 at class 16, whatever the
            // cause, while SQL Server's error tokens carry the number of the specific error.
            w.Error(e is PostgresException ? 50000 : e is StandInException ? 137 : 50001, 16, msg);
        }
        w.Finish(rpc, err);
    }

    bool Login(byte[] d)
    {
        string F(int at) => Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, at), 2 * BitConverter.ToUInt16(d, at + 2));
        int po = BitConverter.ToUInt16(d, 44), pl = BitConverter.ToUInt16(d, 46);
        var pw = new byte[2 * pl];
        for (int i = 0; i < pw.Length; i++) { int x = d[po + i] ^ 0xA5; pw[i] = (byte)((x << 4 | x >> 4) & 0xFF); }
        string user = F(40), db = F(68);
        if (db == "") db = user;
        psize = Math.Clamp(BitConverter.ToInt32(d, 8), 512, 32767);
        var w = new Tw();
        try { ses = new Session(db, user, Encoding.Unicode.GetString(pw)); }
        catch (Exception e)
        {
            Console.Error.WriteLine($"login failed for {user}/{db}: {e.Message}");
            w.Error(18456, 14, $"Login failed for user '{user}'. {e.Message}"); w.Done(2, 0);
            Send(w); return false;
        }
        w.Login(db, psize); Send(w);
        return true;
    }

    void Rpc(byte[] d, Tw w)
    {
        var r = new Rd(d, BitConverter.ToInt32(d, 0));
        int nl = r.U16();
        string proc = nl == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "#proc") : r.Ucs(nl).ToLowerInvariant();
        r.U16();
        var ps = new List<(string, object)>();
        while (r.More)
        {
            var name = r.Ucs(r.U8()).ToLowerInvariant(); r.U8();
            ps.Add((name.StartsWith('@') ? name : "@" + name, r.Param()));
        }
        if (Program.Log) Console.Error.WriteLine($"rpc {proc}: " + string.Join(" | ", ps.Select(p => $"{p.Item1}={(p.Item2 is byte[] b ? $"byte[{b.Length}]" : p.Item2 is string x && x.Length > 200 ? x[..200] + "..." : p.Item2)} ({p.Item2?.GetType().Name})")));
        // sp_reset_connection returns without resetting any session state, and any procedure other
        // than sp_executesql fails with error 137, whereas SQL Server resets the session on the
        // first and runs any stored procedure by name.
        if (proc.EndsWith("sp_reset_connection")) return;
        if (!proc.EndsWith("sp_executesql") || ps.Count == 0) throw new StandInException($"procedure {proc} is not supported by the stand-in");
        var vars = new Dictionary<string, object>();
        foreach (var (n, v) in ps.Skip(2)) vars[n] = v;
        ses.Run((string)ps[0].Item2, vars, w);
    }
}

class StandInException(string m) : Exception(m);
