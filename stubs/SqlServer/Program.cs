// Stands in for Microsoft SQL Server, which no package registry serves. It speaks SQL Server's wire
// protocol (TDS 7.4) to System.Data.SqlClient on 127.0.0.1, rewrites the T-SQL forms that LMS and its
// schema use into SQLite's SQL, and hands every statement to SQLite. Any login is accepted.
// Usage: SqlServer <database file> <schema script> [port]
using System.Net;
using System.Net.Sockets;

namespace SqlServerStandIn;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: SqlServer <database file> <schema script> [port]");
            return 2;
        }
        int port = args.Length > 2 ? int.Parse(args[2]) : 1433;
        var database = new Database(args[0], args[1]);
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}, data in {args[0]}");
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => new Session(client, database).Run()) { IsBackground = true }.Start();
        }
    }
}
