/*
 * Enumerates PAE devices through the generic service-call command by naming the PAE service and
 * its enumerate function, then unwraps the reply in two stages.
 */
using MilaRexZSDKLibrary.Model.Client;
using MilaRexZSDKLibrary.Model.Server;
using MilaRexZSDKLibrary.Model.Server.NeoServer.Payload;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace DordeVia.Model.Client.PAE
{
    public class CommandEnumeratePAEDevices : CommandCallServiceFunction
    {
        public CommandEnumeratePAEDevices(EventHandler receiveResponseEventAction = null) : base(receiveResponseEventAction)
        {
            // The function id is passed as the int value of the PAEServicePayload member.
            GenerateData(ServiceName.PAEService, (int)PAEServicePayload.EnumeratePaeDevices);
        }
        public override IServerResponseData GetResponse(object response)
        {
            IServerResponseData responseData = null;
            if (response != null)
            {
                // The outer reply holds the service result as a JSON string in Payload, which is
                // then parsed a second time into the device data.
                var serverAPIResponse = JObject.FromObject(response).ToObject<CommandCallServiceFunctionResponseData>();
                // A null or empty Payload string leaves the result null.
                if (serverAPIResponse != null && !string.IsNullOrEmpty(serverAPIResponse.Payload))
                {
                    responseData = JsonConvert.DeserializeObject<CommandEnumeratePAEDevicesData>(serverAPIResponse.Payload);
                }
            }
            return responseData;
        }

        [JsonIgnore]
        public CommandEnumeratePAEDevicesData CurrentResponsePayload => CurrentResponse.Payload as CommandEnumeratePAEDevicesData;
    }
}
