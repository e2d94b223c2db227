/*
 * Replacement for the terminal-service client library (not the real one): sends commands to the
 * service, matches replies to them by id, times them out, and hands pushed GUI notifications and
 * connection messages to the handlers registered here.
 */
using MilaRexZSDKLibrary.Model.Client;
using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MilaRexZSDKLibrary.Control
{
    public class ZSDKServerConnector
    {
        private static Action<string, string> _guiResult;
        private static Action<string> _comm;

        private class Pending
        {
            public ClientCommand Command;
            public DateTime Deadline;
        }

        private readonly Dictionary<long, Pending> _pending = new Dictionary<long, Pending>();
        private readonly Action<ServerCommand> _serverCommand;
        private ITransport _transport;
        private string _server;
        private long _nextId;
        private Timer _timer;
        private Action<bool> _availability;
        private bool _available;
        private DateTime _lastHeard;
        private DateTime _lastHeartbeat;
        private Task _guiReplies = Task.FromResult(0);

        /// <summary>Raised before each poll of the service.</summary>
        internal event EventHandler PrePolling;

        internal ZSDKServerConnector(Action<ServerCommand> serverCommand)
        {
            _serverCommand = serverCommand;
        }

        public static void setGuiResultDelegate(Action<string, string> del)
        {
            _guiResult = del;
        }

        public static void setCommDelegate(Action<string> del)
        {
            _comm = del;
        }

        /// <summary>
        /// Opens a new connection; commands still waiting on the old one end as timed out.
        /// </summary>
        internal void Connect(string host, int port, bool useWebsockets, Action<bool> availability)
        {
            List<Pending> dropped;
            lock (_pending)
            {
                _transport?.Dispose();
                _server = host + ":" + port;
                _availability = availability;
                _available = false;
                _lastHeard = _lastHeartbeat = DateTime.UtcNow;
                _transport = useWebsockets ? (ITransport)new WebSocketTransport(host, port, Received) : new ZmqTransport(host, port, Received);
                dropped = _pending.Values.ToList();
                _pending.Clear();
                if (_timer == null)
                    _timer = new Timer(Tick, null, 100, 100);
            }
            foreach (var p in dropped)
                p.Command.Dispatch(p.Command.TimedOut);
        }

        public void Send(ClientCommand command)
        {
            long id;
            lock (_pending)
            {
                id = ++_nextId;
                var deadline = command.Timeout == TimeSpan.MaxValue ? DateTime.MaxValue : DateTime.UtcNow + command.Timeout;
                _pending[id] = new Pending { Command = command, Deadline = deadline };
            }
            command.Sent(this);
            Post(new JObject
            {
                ["Id"] = id,
                ["Command"] = command.GetType().Name,
                ["Target"] = command.Target,
                ["TargetIdentifier"] = command.TargetIdentifier,
                ["Content"] = JObject.FromObject(command.AttachedContent)
            });
        }

        private void Post(JObject message)
        {
            ITransport transport;
            lock (_pending)
                transport = _transport;
            Task.Run(() => transport?.Send(message.ToString(Formatting.None)));
        }

        private void Received(string text)
        {
            var message = JObject.Parse(text);
            SetAvailable(true);

            if (message["Gui"] != null)
            {
                lock (_pending)
                    _guiReplies = _guiReplies.ContinueWith(t => _guiResult?.Invoke(text, (string)message["Gui"]));
                return;
            }
            if (message["Id"] == null)
            {
                _serverCommand?.Invoke(message.ToObject<ServerCommand>());
                return;
            }

            long id = (long)message["Id"];
            bool final = (bool?)message["Final"] ?? true;
            ClientCommand command = null;
            lock (_pending)
            {
                Pending p;
                if (_pending.TryGetValue(id, out p))
                {
                    command = p.Command;
                    if (final)
                        _pending.Remove(id);
                }
            }
            command?.Dispatch(() => command.Received((ResponseStatus)(int)message["Status"], message["Payload"], final));
        }

        private void SetAvailable(bool available)
        {
            Action<bool> callback;
            lock (_pending)
            {
                if (available)
                    _lastHeard = DateTime.UtcNow;
                if (_available == available)
                    return;
                _available = available;
                callback = _availability;
            }
            _comm?.Invoke(available ? "Connected to ZSDK server " + _server : "Lost connection to ZSDK server " + _server);
            // The handler may reconnect and wait for replies, so it runs off the receiving thread.
            Task.Factory.StartNew(() => callback?.Invoke(available), TaskCreationOptions.LongRunning);
        }

        private void Tick(object state)
        {
            var now = DateTime.UtcNow;
            List<ClientCommand> expired;
            bool heartbeat = false, lost;
            lock (_pending)
            {
                expired = _pending.Where(p => p.Value.Deadline <= now).Select(p => p.Value.Command).ToList();
                foreach (var id in _pending.Where(p => p.Value.Deadline <= now).Select(p => p.Key).ToList())
                    _pending.Remove(id);
                if (now - _lastHeartbeat >= TimeSpan.FromSeconds(1))
                {
                    _lastHeartbeat = now;
                    heartbeat = true;
                }
                lost = _available && now - _lastHeard > TimeSpan.FromSeconds(3);
            }
            foreach (var command in expired)
                command.Dispatch(command.TimedOut);
            if (heartbeat)
            {
                PrePolling?.Invoke(this, EventArgs.Empty);
                Post(new JObject { ["Command"] = "Heartbeat" });
            }
            if (lost)
                SetAvailable(false);
        }
    }
}
