/*
 * Builds a targeted command that carries an allowFallback flag as its request data and reads its
 * reply as a ServerResponseDataBool.
 */
using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace DordeVia.Model.Client.Transactions
{
    public class CommandGetAutoComplete : ClientCommandTargeted
    {
        public CommandGetAutoComplete()
            : base()
        {
        }

        public CommandGetAutoComplete(
            Func<string> getTargetAction,
            bool allowFallback,
            Func<string> getTargetIdentifierAction = null,
            EventHandler receiveResponseAction = null,
            EventHandler<ResponseStatus> commandFinishedAction = null)
            : base(getTargetAction, getTargetIdentifierAction, receiveResponseAction, commandFinishedAction)
        {
            // A dynamic JObject lets the flag be set as a JSON property, so passing true attaches
            // {"allowFallback": true} under the Data key.
            dynamic o = new JObject();
            o.allowFallback = allowFallback;
            _attachedContent.Add("Data", o);
        }

        [JsonIgnore]
        public ServerResponseDataBool CurrentResponsePayload
        {
            // The as cast yields null, not an exception, when the payload is some other type.
            get { return CurrentResponse.Payload as ServerResponseDataBool; }
        }
    }
}
