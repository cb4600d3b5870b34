// Stand-in for Microsoft SQL Server: speaks TDS 7.4 on 127.0.0.1 and runs the SQL on SQLite.
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace SqlServerStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            var s = new TdsServer(args.Length > 0 && int.TryParse(args[0], out var p) ? p : 1433);
            foreach (var f in args.Skip(1)) s.Execute(File.ReadAllText(f));
            s.Start();
            Console.WriteLine($"listening on 127.0.0.1:{s.Port}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
