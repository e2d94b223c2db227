/*
 * Requests hardware information from a targeted reader. Only target and callback delegates are
 * handed to the base; nothing else is attached. The reply is read back through
 * CurrentResponsePayload as a string response.
 */
using MilaRexZSDKLibrary.Model.Client;
using MilaRexZSDKLibrary.Model.Server;
using System;
using System.Linq;

namespace DordeVia.Model.Client.DeviceInfo
{
    /// <summary>
    /// Get hardware information data from the device.
    /// </summary>
    public class CommandGetHardwareInformation : ClientCommandTargeted
    {
        /// <summary>
        /// Builds the command without passing a target or callbacks to the base.
        /// </summary>
        public CommandGetHardwareInformation()
        { }

        /// <summary>
        /// Initialize from contructor
        /// </summary>
        /// <param name="getTargetAction"></param>
        /// <param name="getTargetIdentifierAction"></param>
        /// <param name="receiveResponseAction"></param>
        /// <param name="commandFinishedAction"></param>
        public CommandGetHardwareInformation(Func<string> getTargetAction, Func<string> getTargetIdentifierAction = null, EventHandler receiveResponseAction = null, EventHandler<ResponseStatus> commandFinishedAction = null) : base(getTargetAction, getTargetIdentifierAction, receiveResponseAction, commandFinishedAction)
        { }

        /// <summary>
        /// Try to get the payload of the CurrentResponse
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ServerReponseDataString CurrentResponsePayload
        {
            get
            {
                // Returns null unless the stored payload is a string response, and throws if
                // CurrentResponse is null.
                return CurrentResponse.Payload as ServerReponseDataString;
            }
        }
    }
}
