/*
 * Replacement for the terminal-service client library (not the real one): the two ways a JSON
 * message travels to the service, ZeroMQ through NetMQ or a websocket.
 */
using NetMQ;
using NetMQ.Sockets;
using System;
using System.Threading;

namespace MilaRexZSDKLibrary.Control
{
    internal interface ITransport : IDisposable
    {
        void Send(string message);
    }

    internal class ZmqTransport : ITransport
    {
        private readonly DealerSocket _socket = new DealerSocket();
        private readonly NetMQQueue<string> _outbox = new NetMQQueue<string>();
        private readonly NetMQPoller _poller;

        public ZmqTransport(string host, int port, Action<string> received)
        {
            _socket.Options.Linger = TimeSpan.Zero;
            _socket.ReceiveReady += (s, e) =>
            {
                string message;
                while (e.Socket.TryReceiveFrameString(out message))
                    received(message);
            };
            _outbox.ReceiveReady += (s, e) =>
            {
                string message;
                while (e.Queue.TryDequeue(out message, TimeSpan.Zero))
                    _socket.TrySendFrame(TimeSpan.Zero, message);
            };
            _socket.Connect("tcp://" + host + ":" + port);
            _poller = new NetMQPoller { _socket, _outbox };
            // A background thread, so that the program can end while it is connected.
            _poller.RunAsync("ZmqTransport", true);
        }

        public void Send(string message)
        {
            _outbox.Enqueue(message);
        }

        public void Dispose()
        {
            _poller.Stop();
            _poller.Dispose();
            _socket.Dispose();
            _outbox.Dispose();
        }
    }

    internal class WebSocketTransport : ITransport
    {
        private readonly string _url;
        private readonly Action<string> _received;
        private WebSocketSharp.WebSocket _socket;
        private bool _opened;
        private readonly object _lock = new object();

        public WebSocketTransport(string host, int port, Action<string> received)
        {
            _url = "ws://" + host + ":" + port + "/";
            _received = received;
        }

        public void Send(string message)
        {
            lock (_lock)
            {
                // Connects on first use, for a few seconds while a service just started comes
                // up, and again after the service went away.
                for (int attempt = 0; attempt < (_opened ? 1 : 20) && (_socket == null || _socket.ReadyState != WebSocketSharp.WebSocketState.Open); attempt++)
                {
                    if (attempt > 0)
                        Thread.Sleep(250);
                    _socket?.Close();
                    _socket = new WebSocketSharp.WebSocket(_url);
                    _socket.Log.Output = (d, f) => { };
                    _socket.OnMessage += (s, e) => _received(e.Data);
                    _socket.Connect();
                }
                if (_socket.ReadyState != WebSocketSharp.WebSocketState.Open)
                    return;
                _opened = true;
                _socket.Send(message);
            }
        }

        public void Dispose()
        {
            lock (_lock)
            {
                _socket?.Close();
            }
        }
    }
}
