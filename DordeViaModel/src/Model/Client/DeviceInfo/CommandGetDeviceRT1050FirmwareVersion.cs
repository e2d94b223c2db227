/*
 * Asks a targeted reader for the version of its application-layer maintenance firmware. The
 * command sends no data; the constructor only forwards delegates to the base, and the reply is
 * read as a string response.
 */
using MilaRexZSDKLibrary.Model.Client;
using MilaRexZSDKLibrary.Model.Server;
using System;
using System.Linq;

namespace DordeVia.Model.Client.DeviceInfo
{
    /// <summary>
    /// Gets a device's maintenance firmware version (application code layer).
    /// </summary>
    public class CommandGetDeviceRT1050FirmwareVersion : ClientCommandTargeted
    {
        /// <summary>
        /// Leaves the target and callbacks unset, since nothing is passed to the base.
        /// </summary>
        public CommandGetDeviceRT1050FirmwareVersion()
        { }

        /// <summary>
        /// Initialize from contructor
        /// </summary>
        /// <param name="getTargetAction"></param>
        /// <param name="getTargetIdentifierAction"></param>
        /// <param name="receiveResponseAction"></param>
        /// <param name="commandFinishedAction"></param>
        public CommandGetDeviceRT1050FirmwareVersion(Func<string> getTargetAction, Func<string> getTargetIdentifierAction = null, EventHandler receiveResponseAction = null, EventHandler<ResponseStatus> commandFinishedAction = null) : base(getTargetAction, getTargetIdentifierAction, receiveResponseAction, commandFinishedAction)
        { }

        /// <summary>
        /// Try to get the payload of the CurrentResponse
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ServerReponseDataString CurrentResponsePayload
        {
            get
            {
                // Null for a payload of another type, and an exception when CurrentResponse is
                // null.
                return CurrentResponse.Payload as ServerReponseDataString;
            }
        }
    }
}
