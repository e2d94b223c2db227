/*
 * Reads the version set of a targeted reader's modules and key files in one request. The command
 * attaches no data; the constructor forwards the target and callback delegates to the base, and
 * the combined answer arrives as a single string response.
 */
using MilaRexZSDKLibrary.Model.Client;
using MilaRexZSDKLibrary.Model.Server;
using System;
using System.Linq;

namespace DordeVia.Model.Client.DeviceInfo
{
    /// <summary>
    /// Gets a device's module versions (RT1050 firmware, VP5300 firmware, key file) as well as master/develoment key file version.
    /// </summary>
    public class CommandGetDeviceModuleVersions : ClientCommandTargeted
    {
        /// <summary>
        /// No target resolver or callbacks are given to the base here.
        /// </summary>
        public CommandGetDeviceModuleVersions()
        { }

        /// <summary>
        /// Initialize from contructor
        /// </summary>
        /// <param name="getTargetAction"></param>
        /// <param name="getTargetIdentifierAction"></param>
        /// <param name="receiveResponseAction"></param>
        /// <param name="commandFinishedAction"></param>
        public CommandGetDeviceModuleVersions(Func<string> getTargetAction, Func<string> getTargetIdentifierAction = null, EventHandler receiveResponseAction = null, EventHandler<ResponseStatus> commandFinishedAction = null) : base(getTargetAction, getTargetIdentifierAction, receiveResponseAction, commandFinishedAction)
        { }

        /// <summary>
        /// Try to get the payload of the CurrentResponse
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ServerReponseDataString CurrentResponsePayload
        {
            get
            {
                // All module versions come back in one string; the cast yields null for any other
                // payload type, and a null CurrentResponse throws.
                return CurrentResponse.Payload as ServerReponseDataString;
            }
        }
    }
}
