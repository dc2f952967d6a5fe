// Stand-in for the suite's log service (WCF LogServiceContract over basicHttpBinding).
// It keeps every entry it receives in memory; run it as a console program or host it in a test.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using CryptUtil.LogService;

namespace Stubs.LogService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class LogServiceStandIn : LogServiceContract, IDisposable
    {
        private readonly List<Entry> entries = new List<Entry>();
        private ServiceHost host;

        public string Address { get; private set; }

        public List<Entry> Entries
        {
            get { lock (entries) return new List<Entry>(entries); }
        }

        public void LogEntry(Entry entry)
        {
            lock (entries)
                entries.Add(entry);
            Console.WriteLine("{0} {1} {2}:{3} {4}", entry.Level, entry.Module, entry.File, entry.Line, entry.Message);
        }

        public void Start(int port)
        {
            Address = "http://127.0.0.1:" + port + "/NovaLogService/Soap";
            host = new ServiceHost(this);
            host.AddServiceEndpoint(typeof(LogServiceContract), new BasicHttpBinding(), Address);
            host.Open();
        }

        public void Dispose()
        {
            if (host != null)
                host.Close();
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8081;
            using (LogServiceStandIn service = new LogServiceStandIn())
            {
                service.Start(port);
                Console.WriteLine("Log service stand-in listening on " + service.Address + " (Enter stops it)");
                Console.ReadLine();
            }
        }
    }
}
