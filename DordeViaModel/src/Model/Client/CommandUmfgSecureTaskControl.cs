/*
 * Sends a targeted command that turns a secure task on or off through an "enabled" flag, and
 * exposes the reply as a string payload.
 */
using MilaRexZSDKLibrary.Model.Client;
using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json;
using System;

namespace DordeVia.Model.Client
{
    public class CommandUmfgSecureTaskControl : ClientCommandTargeted
    {
        public CommandUmfgSecureTaskControl(Func<string> getTargetAction, bool enable,
            Func<string> getTargetIdentifierAction = null,
            EventHandler receiveResponseAction = null,
            EventHandler<ResponseStatus> commandFinishedAction = null) :
            base(getTargetAction, getTargetIdentifierAction,receiveResponseAction, commandFinishedAction)
        {
            // Added to the content dictionary the base provides; with no GetResponse override
            // here, the base maps the reply.
            _attachedContent.Add("enabled", enable);
        }

        [JsonIgnore]
        public ServerReponseDataString CurrentResponsePayload => CurrentResponse.Payload as ServerReponseDataString;
    }
}
