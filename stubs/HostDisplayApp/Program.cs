// Stand-in for the host display application: serves the display manager's pipe protocol from a
// monitor model read from a JSON file (a list of HostMonitor).
using Newtonsoft.Json;

namespace HostDisplayApp
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: HostDisplayApp <pipe name> <monitors.json>");
                return 2;
            }
            var monitors = JsonConvert.DeserializeObject<List<HostMonitor>>(File.ReadAllText(args[1])) ?? new List<HostMonitor>();
            while (true)
            {
                using var server = new HostDisplayServer(args[0], monitors);
                Console.WriteLine($"waiting for a client on pipe {args[0]}");
                if (!server.WaitForClient())
                    continue;
                Console.WriteLine("client connected");
                while (server.IsConnected)
                    Thread.Sleep(200);
                Console.WriteLine("client left");
            }
        }
    }
}
