/*
 * Stand-in for the terminal service (not the real one): listens on loopback, by ZeroMQ on port
 * 42501 or, with --ws, by websocket on 42502 (--port N overrides), answers each JSON request, and
 * reads "plug ID" and "unplug ID" lines on standard input (from hotplug.txt when started with no
 * readers file and no port, as the controller starts it).
 *
 * Usage: TerminalService.exe [readers.json] [--ws] [--port N]
 */
using NetMQ;
using NetMQ.Sockets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace TerminalService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            bool ws = Array.IndexOf(args, "--ws") >= 0;
            int port = ws ? 42502 : 42501;
            // A bundled program finds its files beside itself, not in the base directory.
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "readers.json");
            if (!File.Exists(file))
                file = Path.Combine(Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), "readers.json");
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length)
                    port = int.Parse(args[++i]);
                else if (args[i] != "--ws")
                    file = args[i];
            }

            var service = new Service(JsonConvert.DeserializeObject<ServiceState>(File.ReadAllText(file)));
            if (ws)
                ServeWebSocket(service, port);
            else
                new Thread(() => ServeZmq(service, port)) { IsBackground = true }.Start();
            Console.WriteLine("Terminal service stand-in listening on " + (ws ? "ws" : "tcp") + "://127.0.0.1:" + port);

            // Started as the controller starts it, with no file and no port, it shares the host's
            // console, so it takes its plug and unplug lines from hotplug.txt beside its readers.
            var input = args.Length > (ws ? 1 : 0) ? ConsoleLines() : HotPlugFile(Path.Combine(Path.GetDirectoryName(file), "hotplug.txt"));
            foreach (var line in input)
            {
                var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 2 && words[0] == "plug")
                    service.Plug(words[1]);
                else if (words.Length == 2 && words[0] == "unplug")
                    service.Unplug(words[1]);
                else if (words.Length > 0)
                    Console.WriteLine("usage: plug ID | unplug ID");
            }
            // With no more input it serves until it is ended.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        private static IEnumerable<string> ConsoleLines()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                yield return line;
        }

        /// <summary>
        /// Emptied at the start; the lines appended to it later are read as they come.
        /// </summary>
        private static IEnumerable<string> HotPlugFile(string path)
        {
            File.WriteAllText(path, "");
            Console.WriteLine("Hot plug lines are read from " + path);
            for (int done = 0; ; Thread.Sleep(200))
            {
                var lines = File.ReadAllLines(path);
                for (; done < lines.Length; done++)
                    yield return lines[done];
            }
        }

        private static void ServeZmq(Service service, int port)
        {
            using (var socket = new RouterSocket())
            using (var outbox = new NetMQQueue<NetMQMessage>())
            using (var poller = new NetMQPoller { socket, outbox })
            {
                socket.Bind("tcp://127.0.0.1:" + port);
                outbox.ReceiveReady += (s, e) =>
                {
                    NetMQMessage message;
                    while (e.Queue.TryDequeue(out message, TimeSpan.Zero))
                        socket.TrySendMultipartMessage(message);
                };
                socket.ReceiveReady += (s, e) =>
                {
                    var message = e.Socket.ReceiveMultipartMessage();
                    var identity = message[0].ToByteArray();
                    var request = JObject.Parse(message[message.FrameCount - 1].ConvertToString());
                    Task.Run(() => service.Handle(request, reply =>
                    {
                        var answer = new NetMQMessage();
                        answer.Append(identity);
                        answer.Append(reply.ToString(Formatting.None));
                        outbox.Enqueue(answer);
                    }));
                };
                poller.Run();
            }
        }

        private class Client : WebSocketBehavior
        {
            public Service Service;

            protected override void OnMessage(MessageEventArgs e)
            {
                var request = JObject.Parse(e.Data);
                Task.Run(() => Service.Handle(request, reply =>
                {
                    if (State == WebSocketState.Open)
                        Send(reply.ToString(Formatting.None));
                }));
            }
        }

        private static void ServeWebSocket(Service service, int port)
        {
            var server = new WebSocketServer(System.Net.IPAddress.Loopback, port);
            server.Log.Output = (d, f) => { };
            server.AddWebSocketService("/", () => new Client { Service = service });
            server.Start();
        }
    }
}
