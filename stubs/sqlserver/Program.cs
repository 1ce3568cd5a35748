// Stand-in for SQL Server (TDS to PostgreSQL), used because no SQL Server can be had here.
// No args: listen on 127.0.0.1:1433 (--port N). --load file.sql --database d --user u --password p: run the GO batches.
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace SqlStandIn;

static class Program
{
    public static bool Log;
    public static string PgHost = "127.0.0.1";

    static int Main(string[] a)
    {
        string Arg(string n, string d) { int i = Array.IndexOf(a, n); return i >= 0 && i + 1 < a.Length ? a[i + 1] : d; }
        Log = a.Contains("--log");
        PgHost = Arg("--pghost", PgHost);
        if (Arg("--load", null) is string file)
        {
            int n = 0;
            try
            {
                using var s = new Session(Arg("--database", "edoc"), Arg("--user", "edoc"), Arg("--password", "edoc"));
                foreach (var b in Regex.Split(File.ReadAllText(file), @"^\s*GO\s*;?\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    n++;
                    if (b.Trim() != "") s.Run(b, null, new Tw());
                }
                return 0;
            }
            catch (Exception e) { Console.Error.WriteLine($"batch {n}: {(e is Npgsql.PostgresException p ? p.MessageText : e.Message)}"); return 1; }
        }
        var l = new TcpListener(IPAddress.Loopback, int.Parse(Arg("--port", "1433")));
        l.Start();
        Console.Error.WriteLine($"SQL Server stand-in listening on {l.LocalEndpoint}, PostgreSQL at {PgHost}:5432");
        while (true)
        {
            var c = l.AcceptTcpClient();
            new Thread(() => new TdsConn(c).Run()) { IsBackground = true }.Start();
        }
    }
}
