/*
 * Asks the server for its details and maps the reply into version, mode, name, start time, current
 * time, hardware and operating-system fields.
 */
using MilaRexZSDKLibrary.Model.Client;
using System;
using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace DordeVia.Model.Client
{
    public class CommandServerInformation : ClientCommand
    {
        public CommandServerInformation(EventHandler receiveResponseEventAction = null) : base(receiveResponseEventAction)
        {
        }

        public override IServerResponseData GetResponse(object response)
        {
            // A reply that is not a JObject, including null, yields null.
            if (response is JObject jObject)
                return jObject.ToObject<ServerInformationResponseData>();

            return null;
        }

        [JsonIgnore]
        public ServerInformationResponseData CurrentResponsePayload => CurrentResponse.Payload as ServerInformationResponseData;
    }

    public class ServerInformationResponseData : IServerResponseData
    {
        /// <summary>
        /// Nullable, so a reply that omits the field leaves null instead of 0.
        /// </summary>
        public int? ProtocolVersion { get; set; }
        /// <summary>
        /// Times are kept as the strings the server sends; nothing here parses them.
        /// </summary>
        public string ServerCurrentTime { get; set; }
        public ServerHardwareInformation ServerHardwareInfo { get; set; }
        public string ServerMode { get; set; }
        public string ServerName { get; set; }
        public ServerOperatingSystemInfo ServerOSInfo { get; set; }
        public string ServerStartTime { get; set; }
        public string ServerVersion { get; set; }
        public int? ServerVersionCode { get; set; }

        /// <summary>
        /// Nested types map the nested JSON objects under ServerHardwareInfo and ServerOSInfo.
        /// </summary>
        public class ServerHardwareInformation
        {
            public string Model { get; set; }
            public string DeviceId { get; set; }
        }

        public class ServerOperatingSystemInfo
        {
            public string OSName { get; set; }
            public string OSVersion { get; set; }
            public string Architecture { get; set; }
        }
    }
}
