/*
 * Sends a request to open an RS232 device with serial settings, and maps the reply to an
 * acknowledgement type with no fields. The settings come from a ConnectRS232Device, while the
 * device path is taken from the RS232ZSDKDevice.
 */
using MilaRexZSDKLibrary.Model.Client;
using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace DordeVia.Model.Client
{
    public class ConnectRS232Device
    {
        // 9600 as default
        public int Speed { get; set; } = 9600;
        // 8 as default
        public int DataBits { get; set; } = 8;
        public string DevicePath { get; set; }
        public int Parity { get; set; }
        public int StopBit { get; set; }
        public int HWControlFlow { get; set; }

    }

    public class CommandServerConnectRS232Device : ClientCommand
    {
        public CommandServerConnectRS232Device(RS232ZSDKDevice rs232ZSDKDevice, ConnectRS232Device connectRS232Device, EventHandler receiveResponseEventAction = null) : base(receiveResponseEventAction)
        {
            // A dynamic JObject is used, so each assignment adds a JSON property named exactly as
            // written here, including the lowercase hwControlFlow key.
            dynamic data = new JObject();

            data.DataBits = connectRS232Device.DataBits;
            data.DevicePath = rs232ZSDKDevice.DevicePath;
            data.hwControlFlow = connectRS232Device.HWControlFlow;
            data.Parity = connectRS232Device.Parity;
            data.Speed = connectRS232Device.Speed;
            data.StopBit = connectRS232Device.StopBit;

            // Replaces any content dictionary the base set, leaving "Data" as the only entry.
            _attachedContent = new Dictionary<string, object> { { "Data", data } };

        }

        public override IServerResponseData GetResponse(object response)
        {
            // Non-JObject replies, including null, give null.
            return response is JObject responseJObject ? responseJObject.ToObject<ServerConnectRS232DeviceResponseData>() : null;
        }

        [JsonIgnore]
        public ServerConnectRS232DeviceResponseData CurrentResponsePayload => CurrentResponse?.Payload as ServerConnectRS232DeviceResponseData;

    }
    /// <summary>
    /// Has no members, so the reply carries no fields the client reads.
    /// </summary>
    public class ServerConnectRS232DeviceResponseData : IServerResponseData
    {

    }
}
