/*
 * Builds a targeted command whose only request data is an autoComplete flag, wrapped in a JObject
 * under the Data key. It adds no response handling of its own.
 */
using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace DordeVia.Model.Client.Transactions
{
    public class CommandSetAutoComplete : ClientCommandTargeted
    {
        public CommandSetAutoComplete()
            : base()
        {
        }

        public CommandSetAutoComplete(
            Func<string> getTargetAction,
            bool autoComplete,
            Func<string> getTargetIdentifierAction = null,
            EventHandler receiveResponseAction = null,
            EventHandler<ResponseStatus> commandFinishedAction = null)
            : base(getTargetAction, getTargetIdentifierAction, receiveResponseAction, commandFinishedAction)
        {
            // Passing true attaches {"autoComplete": true}.
            dynamic o = new JObject();
            o.autoComplete = autoComplete;
            _attachedContent.Add("Data", o);
        }
    }
}
