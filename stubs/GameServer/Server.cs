// Stand-in for the game server: answers the game's requests over HTTP on 127.0.0.1 from the state in server-state.json.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Server
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly State state;

        private Server(string stateFile)
        {
            this.state = new State(JObject.Parse(File.ReadAllText(stateFile)));
        }

        public int Port { get; private set; }
        public string Url { get { return "http://127.0.0.1:" + this.Port + "/"; } }

        /// <summary>Starts listening on 127.0.0.1 (port 0 picks a free port) with the state read from the file.</summary>
        public static Server Start(int port, string stateFile)
        {
            Server server = new Server(stateFile);
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            server.Port = port;
            server.listener.Prefixes.Add(server.Url);
            server.listener.Start();
            Task.Run(server.Loop);
            return server;
        }

        public void Stop()
        {
            this.listener.Close();
        }

        private async Task Loop()
        {
            while (this.listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await this.listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => this.Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string name = context.Request.Url.AbsolutePath.Trim('/');
            string uid = context.Request.Headers["X-Uid"] ?? "0";
            JObject reply;
            try
            {
                string body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                lock (this.state)
                {
                    reply = this.state.Handle(name, uid, body);
                }
            }
            catch (Exception)
            {
                reply = State.Error("BAD_REQUEST");
            }
            Console.WriteLine("[server] {0} uid={1} -> {2}", name, uid, (string)reply["error"] ?? "ok");
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        /// <summary>Usage: GameServer [--port N] [--state FILE]; the port falls back to GAME_SERVER_PORT, then 7780.</summary>
        public static void Main(string[] args)
        {
            int portArg = Array.IndexOf(args, "--port");
            int stateArg = Array.IndexOf(args, "--state");
            int port;
            if (portArg < 0 || portArg + 1 >= args.Length || !int.TryParse(args[portArg + 1], out port))
            {
                if (!int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out port))
                {
                    port = 7780;
                }
            }
            string stateFile = stateArg >= 0 && stateArg + 1 < args.Length ? args[stateArg + 1] : Path.Combine(AppContext.BaseDirectory, "server-state.json");
            Server server = Start(port, stateFile);
            Console.WriteLine("Game server stand-in listening on " + server.Url);
            ManualResetEvent stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };
            stopped.WaitOne();
            server.Stop();
        }
    }
}
