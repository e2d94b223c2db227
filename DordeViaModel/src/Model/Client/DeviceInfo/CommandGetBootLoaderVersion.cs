/*
 * Reads a targeted reader's boot-loader version. No data is attached: the constructor only passes
 * target and callback delegates to the base, and the reply is read back as a string response.
 */
using MilaRexZSDKLibrary.Model.Client;
using MilaRexZSDKLibrary.Model.Server;
using System;
using System.Linq;

namespace DordeVia.Model.Client.DeviceInfo
{
    /// <summary>
    /// Gets a device's boot-loader version
    /// </summary>
    public class CommandGetBootLoaderVersion : ClientCommandTargeted
    {
        /// <summary>
        /// Sets no target or callbacks, as the base receives no arguments.
        /// </summary>
        public CommandGetBootLoaderVersion()
        { }

        /// <summary>
        /// Initialize from contructor
        /// </summary>
        /// <param name="getTargetAction"></param>
        /// <param name="getTargetIdentifierAction"></param>
        /// <param name="receiveResponseAction"></param>
        /// <param name="commandFinishedAction"></param>
        public CommandGetBootLoaderVersion(Func<string> getTargetAction, Func<string> getTargetIdentifierAction = null, EventHandler receiveResponseAction = null, EventHandler<ResponseStatus> commandFinishedAction = null) : base(getTargetAction, getTargetIdentifierAction, receiveResponseAction, commandFinishedAction)
        { }

        /// <summary>
        /// Try to get the payload of the CurrentResponse
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ServerReponseDataString CurrentResponsePayload
        {
            get
            {
                // as gives null for any payload that is not a string response, and a null
                // CurrentResponse throws.
                return CurrentResponse.Payload as ServerReponseDataString;
            }
        }
    }
}
