/*
 * Builds a targeted command whose only request data is an allowFallback flag, wrapped in a JObject
 * under the Data key. It adds no response handling of its own.
 */
using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace DordeVia.Model.Client.Transactions
{
    public class CommandSetAllowFallback : ClientCommandTargeted
    {
        public CommandSetAllowFallback()
            : base()
        {
        }

        public CommandSetAllowFallback(
            Func<string> getTargetAction,
            bool allowFallback,
            Func<string> getTargetIdentifierAction = null,
            EventHandler receiveResponseAction = null,
            EventHandler<ResponseStatus> commandFinishedAction = null)
            : base(getTargetAction, getTargetIdentifierAction, receiveResponseAction, commandFinishedAction)
        {
            // Passing false attaches {"allowFallback": false}.
            dynamic o = new JObject();
            o.allowFallback = allowFallback;
            _attachedContent.Add("Data", o);
        }
    }
}
