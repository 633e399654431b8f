// Stand-in for SQL Server (for the Sk1 program's tests and examples).
// This file: the command line - SqlServer <port> <dataFolder> [script.sql ...] - opens (or creates)
// the Sk1 database in dataFolder, runs the scripts batch by batch (split on GO lines), then serves
// TDS clients on 127.0.0.1:<port>, one thread per connection.
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using SqlServerStandIn;

if (args.Length < 2 || !int.TryParse(args[0], out int port))
{
    Console.Error.WriteLine("usage: SqlServer <port> <dataFolder> [script.sql ...]");
    return 2;
}
var db = new Database(args[1]);
foreach (var script in args.Skip(2))
{
    var session = new Session(db);
    if (!File.Exists(script)) { Console.Error.WriteLine($"{script}: file not found"); return 1; }
    var batches = Regex.Split(File.ReadAllText(script), @"^\s*GO\s*(?:--.*)?$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
    foreach (var batch in batches.Where(b => b.Trim().Length > 0))
    {
        var w = new TdsWriter();
        session.Batch(batch, w);
        foreach (var m in w.Log)
        {
            Console.Error.WriteLine($"{script}: {(m.Error ? "error" : "info")} {m.Number}: {m.Text}");
            if (m.Error) return 1;
        }
    }
    session.Close();
}
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"listening on 127.0.0.1:{port}");
while (true)
{
    var client = listener.AcceptTcpClient();
    client.NoDelay = true;
    new Thread(() => new TdsConnection(client, db).Run()) { IsBackground = true }.Start();
}
