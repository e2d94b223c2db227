/*
 * Asks the reader chosen by the target resolver for its firmware version. The command sends no
 * data of its own, and CurrentResponsePayload exposes the reply as a string response once one is
 * stored.
 */
using MilaRexZSDKLibrary.Model.Client;
using MilaRexZSDKLibrary.Model.Server;
using System;
using System.Linq;

namespace DordeVia.Model.Client.DeviceInfo
{
    /// <summary>
    /// Gets a device's firmware version
    /// </summary>
    public class CommandGetDeviceFirmwareVersion : ClientCommandTargeted
    {
        /// <summary>
        /// The base gets no target resolver or callbacks from this form.
        /// </summary>
        public CommandGetDeviceFirmwareVersion()
        { }

        /// <summary>
        /// Initialize from contructor
        /// </summary>
        /// <param name="getTargetAction"></param>
        /// <param name="getTargetIdentifierAction"></param>
        /// <param name="receiveResponseAction"></param>
        /// <param name="commandFinishedAction"></param>
        public CommandGetDeviceFirmwareVersion(Func<string> getTargetAction, Func<string> getTargetIdentifierAction = null, EventHandler receiveResponseAction = null, EventHandler<ResponseStatus> commandFinishedAction = null) : base(getTargetAction, getTargetIdentifierAction, receiveResponseAction, commandFinishedAction)
        { }

        /// <summary>
        /// Try to get the payload of the CurrentResponse
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ServerReponseDataString CurrentResponsePayload
        {
            get
            {
                // A payload of any other type reads as null, and this throws when CurrentResponse
                // is null.
                return CurrentResponse.Payload as ServerReponseDataString;
            }
        }
    }
}
