/*
 * Asks for the available RS232 interfaces and maps the reply to a device list plus backend text.
 * Each listed entry extends RS232ZSDKDevice, so it can be passed directly to the connect and
 * disconnect commands.
 */
using MilaRexZSDKLibrary.Model.Client;
using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace DordeVia.Model.Client
{
    public class CommandServerEnumerateRS232Interfaces : ClientCommand
    {
        public CommandServerEnumerateRS232Interfaces(EventHandler receiveResponseEventAction = null) : base(receiveResponseEventAction)
        {

        }

        public override IServerResponseData GetResponse(object response)
        {
            // Only a JObject reply is mapped; anything else gives null.
            if (response is JObject jObject)
                return jObject.ToObject<EnumerateRS232InterfaceResponse>();

            return null;
        }

        [JsonIgnore]
        public EnumerateRS232InterfaceResponse CurrentResponsePayload => CurrentResponse?.Payload as EnumerateRS232InterfaceResponse;
    }

    public class EnumerateRS232InterfaceResponse : IServerResponseData
    {
        public List<EnumerateRS232DeviceInfo> RS232Devices { get; set; }
        public string BackendInfo { get; set; }
    }

    public class RS232ZSDKDevice
    {
        public string DevicePath { get; set; }
        public string ZSDKDeviceId { get; set; }
    }

    /// <summary>
    /// Adds a description and hardware id to the path and id that the connect and disconnect
    /// commands need.
    /// </summary>
    public class EnumerateRS232DeviceInfo : RS232ZSDKDevice
    {
        public string Description { get; set; }
        public string HardwareId { get; set; }
    }
}
