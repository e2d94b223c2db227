/*
 * Builds a targeted command whose only request data is an autoAuthenticate flag, wrapped in a
 * JObject under the Data key. It adds no response handling of its own.
 */
using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace DordeVia.Model.Client.Transactions
{
    public class CommandSetAutoAuthenticate : ClientCommandTargeted
    {
        public CommandSetAutoAuthenticate()
            : base()
        {
        }

        public CommandSetAutoAuthenticate(
            Func<string> getTargetAction,
            bool autoAuthenticate,
            Func<string> getTargetIdentifierAction = null,
            EventHandler receiveResponseAction = null,
            EventHandler<ResponseStatus> commandFinishedAction = null)
            : base(getTargetAction, getTargetIdentifierAction, receiveResponseAction, commandFinishedAction)
        {
            // Passing true attaches {"autoAuthenticate": true}.
            dynamic o = new JObject();
            o.autoAuthenticate = autoAuthenticate;
            _attachedContent.Add("Data", o);
        }
    }
}
