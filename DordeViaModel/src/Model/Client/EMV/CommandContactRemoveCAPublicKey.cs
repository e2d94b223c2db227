/*
 * Builds a targeted command that asks the reader to remove one contact CA public key. The key
 * bytes go into a capk array inside a Data object attached to the command. The reply is read back
 * as a string payload.
 */
using MilaRexZSDKLibrary.Model.Client;
using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace DordeVia.Model.Client.EMV
{
    /// <summary>
    /// Remove Contact CA Public Key
    /// </summary>
    public class CommandContactRemoveCAPublicKey : ClientCommandTargeted
    {
        /// <summary>
        /// Attaches no Data, so only the other constructor sends a key.
        /// </summary>
        public CommandContactRemoveCAPublicKey()
        { }

        /// <summary>
        /// Initialize from contructor
        /// </summary>
        /// <param name="getTargetAction"></param>
        /// <param name="capk"></param>
        /// <param name="getTargetIdentifierAction"></param>
        /// <param name="receiveResponseAction"></param>
        /// <param name="commandFinishedAction"></param>
        public CommandContactRemoveCAPublicKey(Func<string> getTargetAction, byte[] capk, Func<string> getTargetIdentifierAction = null, EventHandler receiveResponseAction = null, EventHandler<ResponseStatus> commandFinishedAction = null) : base(getTargetAction, getTargetIdentifierAction, receiveResponseAction, commandFinishedAction)
        {
            dynamic data = new JObject();
            // Each byte is widened to int so the JSON holds plain numbers, e.g. {0x9F, 0x06}
            // becomes [159, 6], not the base64 string Newtonsoft writes for byte[]. A null capk
            // makes Select throw.
            data.capk = new JArray(capk.Select(s => (int)s).ToList());
            _attachedContent.Add("Data", data);
        }

        /// <summary>
        /// Try to get the payload of the CurrentResponse
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ServerReponseDataString CurrentResponsePayload
        {
            get
            {
                // Null when the payload is of another type, and an exception if CurrentResponse is
                // null.
                return CurrentResponse.Payload as ServerReponseDataString;
            }
        }
    }
}
