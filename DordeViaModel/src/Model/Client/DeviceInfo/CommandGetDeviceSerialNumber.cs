/*
 * Reads a targeted reader's serial number. The constructor only passes target and callback
 * delegates to the base with no attached data, and CurrentResponsePayload returns the answer as a
 * string response.
 */
using MilaRexZSDKLibrary.Model.Client;
using MilaRexZSDKLibrary.Model.Server;
using System;
using System.Linq;

namespace DordeVia.Model.Client.DeviceInfo
{
    /// <summary>
    /// Gets a device's serial number
    /// </summary>
    public class CommandGetDeviceSerialNumber : ClientCommandTargeted
    {
        /// <summary>
        /// Passes no target or callbacks to the base.
        /// </summary>
        public CommandGetDeviceSerialNumber()
        { }

        /// <summary>
        /// Initialize from contructor
        /// </summary>
        /// <param name="getTargetAction"></param>
        /// <param name="getTargetIdentifierAction"></param>
        /// <param name="receiveResponseAction"></param>
        /// <param name="commandFinishedAction"></param>
        public CommandGetDeviceSerialNumber(Func<string> getTargetAction, Func<string> getTargetIdentifierAction = null, EventHandler receiveResponseAction = null, EventHandler<ResponseStatus> commandFinishedAction = null) : base(getTargetAction, getTargetIdentifierAction, receiveResponseAction, commandFinishedAction)
        { }

        /// <summary>
        /// Try to get the payload of the CurrentResponse
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ServerReponseDataString CurrentResponsePayload
        {
            get
            {
                // The cast gives null for any other payload type, and reading throws if
                // CurrentResponse is null.
                return CurrentResponse.Payload as ServerReponseDataString;
            }
        }
    }
}
