/*
 * Waits for device hot-plug notifications and maps each reply to the changed device id, whether it
 * is connected, and the current device list.
 */
using MilaRexZSDKLibrary.Model.Client;
using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace DordeVia.Model.Client
{
    public class CommandReceiveDevicesHotPlugEvent : ClientCommand
    {
        public CommandReceiveDevicesHotPlugEvent(EventHandler receiveResponseEventAction = null) : base(receiveResponseEventAction)
        {
            // A TimeSpan.MaxValue timeout keeps the command waiting for events instead of
            // expiring.
            _timeout = TimeSpan.MaxValue;
        }

        public override IServerResponseData GetResponse(object response)
        {
            // Any non-null reply is converted to a JObject first; null yields null.
            return response == null ? null : JObject.FromObject(response).ToObject<DeviceHotPlugData>();
        }

        [JsonIgnore]
        public DeviceHotPlugData CurrentResponsePayload => CurrentResponse.Payload as DeviceHotPlugData;
    }


    public class DeviceHotPlugData : IServerResponseData
    {
        public List<string> CurrentDeviceList { get; set; }
        public string DeviceId { get; set; }
        public bool IsConnected { get; set; }
    }
}
