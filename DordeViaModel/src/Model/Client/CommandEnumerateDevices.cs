/*
 * Requests the list of devices and maps the reply to a list of device strings, which
 * CurrentResponsePayload returns once the base command has stored the reply.
 */
using MilaRexZSDKLibrary.Model.Client;
using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace DordeVia.Model.Client
{
    public class CommandEnumerateDevices : ClientCommand
    {
        public CommandEnumerateDevices(EventHandler receiveResponseEventAction = null) : base(receiveResponseEventAction)
        {
        }

        public override IServerResponseData GetResponse(object response)
        {
            // Only a JObject reply is converted; any other shape, including null, yields null.
            if (response is JObject jObject)
                return jObject.ToObject<EnumerateDevicesResponseData>();

            return null;
        }

        [JsonIgnore]
        public EnumerateDevicesResponseData CurrentResponsePayload => CurrentResponse?.Payload as EnumerateDevicesResponseData;
    }

    public class EnumerateDevicesResponseData : IServerResponseData
    {
        public List<string> Devices { get; set; }
    }
}
