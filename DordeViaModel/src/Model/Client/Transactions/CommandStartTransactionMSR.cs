/*
 * Starts an MSR transaction over a targeted connection, sending only a timeout in seconds and
 * reading the reply as StartTransactionResponseData.
 */
using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace DordeVia.Model.Client.Transactions
{
    public class CommandStartTransactionMSR : ClientCommandTargeted
    {
        public CommandStartTransactionMSR()
            : base()
        {
        }

        public CommandStartTransactionMSR(
            Func<string> getTargetAction,
            int timeout = 30,
            Func<string> getTargetIdentifierAction = null,
            EventHandler receiveResponseAction = null,
            EventHandler<ResponseStatus> commandFinishedAction = null)
            : base(getTargetAction, getTargetIdentifierAction, receiveResponseAction, commandFinishedAction)
        {
            // The command waits three seconds longer than the timeout it sends. The default 30
            // becomes a 33-second TimeSpan, while Data carries the plain 30.
            _timeout = new TimeSpan(0, 0, timeout + 3);
            _attachedContent.Add("Data", timeout);
        }

        public override IServerResponseData GetResponse(object response)
        {
            IServerResponseData r = null;
            // A null response returns null. Any other response is mapped onto
            // StartTransactionResponseData by property name.
            if (response != null)
            {
                r = JObject.FromObject(response).ToObject<StartTransactionResponseData>();
            }
            return r;
        }

        [JsonIgnore]
        public StartTransactionResponseData CurrentResponsePayload
        {
            get { return CurrentResponse.Payload as StartTransactionResponseData; }
        }
    }
}
