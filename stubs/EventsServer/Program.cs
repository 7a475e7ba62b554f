// Stand-in for the timed-events web server that EventManager fetches from (events.example, not reachable):
// an HTTP server on 127.0.0.1 answering .../event{N}.json with an event built from N, and .../event{N}.png with a
// blank image. Run: dotnet run --project stubs/EventsServer -- 8765, then start the host with
// EVENTS_SERVER=http://127.0.0.1:8765.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace EventsServer
{
    public sealed class Server : IDisposable
    {
        // A 1x1 transparent PNG.
        static readonly byte[] BlankImage = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");
        static readonly DateTime StartReferenceUtc = new DateTime(2018, 7, 19, 5, 0, 0, DateTimeKind.Utc);
        static readonly Regex EventPath = new Regex(@"event(-?\d+)\.(json|png)$");

        readonly HttpListener listener = new HttpListener();

        public string Url { get; }

        // Port 0 picks a free port.
        public Server(int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            Task.Run(Serve);
        }

        public static int Main(string[] args)
        {
            using (var server = new Server(int.Parse(args[0])))
            {
                Console.WriteLine("Events server on " + server.Url);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }

        // The event for slot N, as EventManager.EventInfo reads it: map MAP1 (0), SOLO or DUO by turns, and 50 coins
        // plus 25 when the slot's midpoint falls on a weekend (the rules of EventManager.GenerateEvent).
        public string EventJson(int n)
        {
            DayOfWeek day = (StartReferenceUtc + TimeSpan.FromHours(6.0 * n + 3)).DayOfWeek;
            int coins = day == DayOfWeek.Saturday || day == DayOfWeek.Sunday ? 75 : 50;
            return "{\"eventId\":" + n + ",\"customImageUrl\":\"" + Url + "/event" + n + ".png\",\"map\":0,\"gameType\":"
                + Math.Abs(n % 2) + ",\"maxCoins\":" + coins + "}";
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                Match m = EventPath.Match(context.Request.Url.AbsolutePath);
                byte[] body = new byte[0];
                if (!m.Success)
                {
                    context.Response.StatusCode = 404;
                }
                else if (m.Groups[2].Value == "json")
                {
                    context.Response.ContentType = "application/json";
                    body = Encoding.UTF8.GetBytes(EventJson(int.Parse(m.Groups[1].Value)));
                }
                else
                {
                    context.Response.ContentType = "image/png";
                    body = BlankImage;
                }
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
