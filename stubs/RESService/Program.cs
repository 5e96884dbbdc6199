// Stand-in for the concierge web service: the console program that serves a JSON file's accounts,
// contacts, skills and update information (the layout of ServiceData) on 127.0.0.1.
using System;
using System.IO;
using System.Threading;
using System.Web.Script.Serialization;

namespace RESService
{
    public static class Program
    {
        /// <summary>The port that the app's default settings point at.</summary>
        public const int DefaultPort = 18080;

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: RESService <data.json> [port]");
                return 2;
            }
            var data = new JavaScriptSerializer().Deserialize<ServiceData>(File.ReadAllText(args[0]));
            int port = args.Length > 1 ? int.Parse(args[1]) : DefaultPort;
            using (var service = new Service(data, port).Start())
            {
                Console.WriteLine("serving on {0} (aut, console, csp); press Enter to stop", service.BaseUri);
                // With no console input (started in the background) it serves until killed.
                if (Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
