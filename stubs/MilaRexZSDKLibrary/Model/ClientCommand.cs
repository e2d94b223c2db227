/*
 * Replacement for the terminal-service client library (not the real one): a command sent to the
 * service as JSON, with its class name, target and attached content; its replies set
 * CurrentResponse, and the final reply or the timeout sets TaskFinished.
 */
using MilaRexZSDKLibrary.Control;
using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MilaRexZSDKLibrary.Model.Client
{
    public class ClientCommand
    {
        public static readonly TimeSpan DefaultTimeout = new TimeSpan(0, 0, 5);

        protected TimeSpan _timeout = DefaultTimeout;
        protected Dictionary<string, object> _attachedContent = new Dictionary<string, object>();

        private readonly EventHandler _receiveResponse;
        private volatile bool _taskFinished;
        private volatile bool _isTimeout;
        private ZSDKServerConnector _connector;
        private Task _replies = Task.FromResult(0);

        public ClientCommand(EventHandler receiveResponseEventAction = null)
        {
            _receiveResponse = receiveResponseEventAction;
        }

        public ServerResponse CurrentResponse { get; private set; }
        public bool TaskFinished => _taskFinished;
        public bool IsTimeout => _isTimeout;

        /// <summary>
        /// How long the command waits for its final reply; TimeSpan.MaxValue waits for ever.
        /// </summary>
        public TimeSpan Timeout { get { return _timeout; } set { _timeout = value; } }

        public virtual string Target => null;
        public virtual string TargetIdentifier => null;
        public Dictionary<string, object> AttachedContent => _attachedContent;

        /// <summary>
        /// Turns a text, boolean or number payload into the matching response data.
        /// </summary>
        public virtual IServerResponseData GetResponse(object response)
        {
            var value = response as JValue;
            if (value == null || value.Value == null)
                return null;
            switch (value.Type)
            {
                case JTokenType.Boolean: return new ServerResponseDataBool((bool)value);
                case JTokenType.Integer: return new ServerResponseDataLong((long)value);
                default: return new ServerReponseDataString(value.ToString());
            }
        }

        public ZSDKServerConnector GetHandleConnector()
        {
            return _connector;
        }

        internal void Sent(ZSDKServerConnector connector)
        {
            _connector = connector;
        }

        /// <summary>
        /// Handles the command's replies in order, away from the thread that receives them, so a
        /// handler may send commands and wait for them.
        /// </summary>
        internal void Dispatch(Action action)
        {
            lock (this)
            {
                _replies = _replies.ContinueWith(t => action());
            }
        }

        internal void Received(ResponseStatus status, JToken payload, bool final)
        {
            CurrentResponse = new ServerResponse(status, GetResponse(payload == null || payload.Type == JTokenType.Null ? null : payload));
            _receiveResponse?.Invoke(this, EventArgs.Empty);
            if (final)
                Finish(status);
        }

        internal void TimedOut()
        {
            CurrentResponse = null;
            _isTimeout = true;
            Finish(ResponseStatus.Timeout);
        }

        protected virtual void Finish(ResponseStatus status)
        {
            _taskFinished = true;
        }
    }
}
