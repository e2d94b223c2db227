/*
 * Builds a targeted command that requests transaction result data for a list of tag bytes, with a
 * fixed 30-second command timeout.
 */
using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace DordeVia.Model.Client.Transactions
{
    public class CommandRetrieveTransactionResult : ClientCommandTargeted
    {
        public CommandRetrieveTransactionResult()
            : base()
        {
        }

        public CommandRetrieveTransactionResult(
            Func<string> getTargetAction,
            byte[] tags,
            Func<string> getTargetIdentifierAction = null,
            EventHandler receiveResponseAction = null,
            EventHandler<ResponseStatus> commandFinishedAction = null)
            : base(getTargetAction, getTargetIdentifierAction, receiveResponseAction, commandFinishedAction)
        {
            _timeout = new TimeSpan(0, 0, 30);
            dynamic o = new JObject();
            // Each byte is widened to int so the JSON holds numbers, not the base64 string a raw
            // byte[] would produce. For example, {0x9F, 0x02} becomes [159, 2]. A null tags array
            // throws here.
            o.tags = new JArray(tags.Select(s => ((int)s)).ToList());
            _attachedContent.Add("Data", o);
        }
    }
}
