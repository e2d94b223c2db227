using MilaRexZSDKLibrary.Model.Client;
using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace DordeVia.Model.Client
{
    /// <summary>
    /// Calls a function of a service that the server hosts, such as the PAE service.
    /// </summary>
    public class CommandCallServiceFunction : ClientCommand
    {
        public CommandCallServiceFunction(EventHandler receiveResponseEventAction = null) : base(receiveResponseEventAction)
        {
        }

        /// <summary>
        /// Attaches the call: the service, its function number and, when given, the payload JSON
        /// text.
        /// </summary>
        protected void GenerateData(ServiceName serviceName, int function, string payload = null)
        {
            var data = new JObject { ["ServiceName"] = serviceName.ToString(), ["Function"] = function };
            if (payload != null)
            {
                data["Payload"] = payload;
            }
            _attachedContent["Data"] = data;
        }
    }

    /// <summary>
    /// The service's answer: its result as JSON text.
    /// </summary>
    public class CommandCallServiceFunctionResponseData
    {
        public string Payload { get; set; }
    }
}

namespace DordeVia.Model.Client.PAE
{
    public class CommandEnumeratePAEDevicesData : IServerResponseData
    {
        public List<string> Devices { get; set; }
    }

    public class CommandRegisterPAEClientApplicationData : IServerResponseData
    {
        public string PAEClientName { get; set; }
        public bool Registered { get; set; }
    }
}
