/*
 * Sends a request to close an RS232 device, identified by its ZSDK device id and path, with no
 * reply mapping of its own.
 */
using MilaRexZSDKLibrary.Model.Client;
using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace DordeVia.Model.Client
{
    public class CommandServerDisconnectRS232Device : ClientCommand
    {
        public CommandServerDisconnectRS232Device(RS232ZSDKDevice rs232ZSDKDevice, EventHandler receiveResponseEventAction = null) : base(receiveResponseEventAction)
        {
            dynamic data = new JObject();

            data.ZSDKDeviceId = rs232ZSDKDevice.ZSDKDeviceId;
            data.DevicePath = rs232ZSDKDevice.DevicePath;

            // The new dictionary replaces any content the base set, so "Data" is the only entry
            // sent.
            _attachedContent = new Dictionary<string, object> { { "Data", data } };
        }
    }
}
