/*
 * Registers a payment application with the remote service's PAE function and decodes the reply.
 * The constructor sets the wait time, then builds a JSON object holding the name, the fixed type
 * "PAE", the version and the device ident, and passes it to GenerateData as one serialized string.
 * When a reply arrives, GetResponse unwraps the service-call envelope and deserializes its Payload
 * string into CommandRegisterPAEClientApplicationData, which CurrentResponsePayload hands back
 * typed.
 */
using System;
using MilaRexZSDKLibrary.Model;
using MilaRexZSDKLibrary.Model.Client;
using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DordeVia.Model.Client.PAE
{
    /// <summary>
    /// Register PAE application
    /// </summary>
    public class CommandRegisterPAEClientApplication : CommandCallServiceFunction
    {
        public CommandRegisterPAEClientApplication(string applicationName, string applicationVersion, string deviceIdentifier, int timeout = 10, EventHandler receiveResponseEventAction = null)
            : base(receiveResponseEventAction)
        {
            // timeout counts whole seconds and TimeSpan normalizes larger values, so 90 becomes 1
            // minute 30 seconds.
            _timeout = new TimeSpan(0, 0, timeout);
            // The dynamic JObject turns each member assignment below into a JSON property with
            // exactly that name.
            dynamic payload = new JObject();
            payload.ApplicationName = applicationName;
            payload.ApplicationType = "PAE";
            payload.ApplicationVersion = applicationVersion;
            payload.DeviceIdent = deviceIdentifier;
            GenerateData(ServiceName.PAEService, 1, JsonConvert.SerializeObject(payload));
        }

        /// <summary>
        /// Get response data
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public override IServerResponseData GetResponse(Object response)
        {
            IServerResponseData responseData = null;

            if (response != null)
            {
                // The reply is first turned into a JObject so whatever shape the transport
                // delivered can be mapped onto the envelope type.
                CommandCallServiceFunctionResponseData responseDataObj = JObject.FromObject(response).ToObject<CommandCallServiceFunctionResponseData>();

                // With no envelope or an empty Payload string, nothing is deserialized and the
                // result stays null.
                if (responseDataObj != null && !string.IsNullOrEmpty(responseDataObj.Payload))
                {
                    responseData = JsonConvert.DeserializeObject<CommandRegisterPAEClientApplicationData>(responseDataObj.Payload);
                }
            }

            return responseData;
        }

        /// <summary>
        /// Try to get the payload of the CurrentResponse
        /// </summary>
        [JsonIgnore]
        public CommandRegisterPAEClientApplicationData CurrentResponsePayload
        {
            get
            {
                // as yields null when the stored payload is not registration data, and reading
                // this throws if CurrentResponse is null.
                return CurrentResponse.Payload as CommandRegisterPAEClientApplicationData;
            }
        }
    }
}
