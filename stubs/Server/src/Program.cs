// Stand-in for the program's server: command-line start.
// dotnet run --project stubs/Server -- [--port 5080] [--seed seed.json]   (it runs in stubs/Server, so the seed path is relative to it)
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;

namespace Server
{
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var port = "5080";
            string seed = null;
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = args[i + 1];
                if (args[i] == "--seed") seed = args[i + 1];
            }
            var (app, _) = await StandInServer.StartAsync($"http://127.0.0.1:{port}", seed);
            Console.WriteLine("Stand-in server listening on " + string.Join(", ", app.Urls));
            await app.WaitForShutdownAsync();
        }
    }
}
