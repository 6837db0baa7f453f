// A stand-in for SQL Server, for the tests and the example of KJACommon, which reach SQL Server
// through System.Data.SqlClient. It speaks the part of the TDS protocol that Mono's SqlClient uses
// and hands every statement to one in-memory SQLite database (Mono.Data.Sqlite).
//
//     mono SqlServer.exe PORT [FILE.sql ...]
//
// listens on 127.0.0.1:PORT after running the given .sql files in order.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: SqlServer.exe PORT [FILE.sql ...]");
                return 2;
            }
            SqliteDatabase pDatabase = new SqliteDatabase();
            for (int i = 1; i < args.Length; i++)
            {
                pDatabase.Execute(File.ReadAllText(args[i]), null);
            }

            TcpListener pListener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            pListener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + args[0]);
            while (true)
            {
                TcpClient pClient = pListener.AcceptTcpClient();
                Thread pThread = new Thread(() => new TdsSession(pClient, pDatabase).Run());
                pThread.IsBackground = true;
                pThread.Start();
            }
        }
    }
}
