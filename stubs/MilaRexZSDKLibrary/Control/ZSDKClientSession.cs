/*
 * Replacement for the terminal-service client library (not the real one): the one client session,
 * which connects to the service and runs the commands handed to it once connected.
 */
using MilaRexZSDKLibrary.Control.Interface;
using MilaRexZSDKLibrary.Model.Client;
using System;
using System.Collections.Generic;

namespace MilaRexZSDKLibrary.Control
{
    public class ZSDKClientSession
    {
        private static ZSDKClientSession _instance;
        private static readonly object _sync = new object();

        private readonly NLog.Logger _logger = NLog.LogManager.GetLogger("ZSDKClient");
        private readonly ZSDKServerConnector _connector;
        private IClientActionProcessor _processor;

        private ZSDKClientSession()
        {
            _connector = new ZSDKServerConnector(c => _processor?.ReceivedServerCommand(c));
            _connector.PrePolling += (s, e) => PrePolling?.Invoke(this, e);
        }

        public event EventHandler PrePolling;

        public static ZSDKClientSession GetInstance()
        {
            lock (_sync)
            {
                return _instance ?? (_instance = new ZSDKClientSession());
            }
        }

        public static ZSDKClientSession GetInstance(IClientActionProcessor processor)
        {
            var session = GetInstance();
            session._processor = processor;
            return session;
        }

        public NLog.Logger GetLogger()
        {
            return _logger;
        }

        /// <summary>
        /// Sends a command to the service on the session's connection.
        /// </summary>
        public void Send(ClientCommand command)
        {
            _connector.Send(command);
        }

        public void ConnectServer(string host, int port, bool useWebsockets, List<ClientCommand> commands, Action<bool> availability)
        {
            _logger.Info("Connecting to ZSDK server " + host + ":" + port + (useWebsockets ? " (websocket)" : ""));
            _connector.Connect(host, port, useWebsockets, availability);
            foreach (var command in commands ?? new List<ClientCommand>())
                _connector.Send(command);
        }
    }
}
