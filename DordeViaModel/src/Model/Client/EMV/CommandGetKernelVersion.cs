/*
 * Asks a targeted reader for its kernel version. The command carries no data; its constructor
 * forwards the target and callback delegates to the base, and the reply is cast to a string
 * response on read.
 */
using MilaRexZSDKLibrary.Model.Client;
using MilaRexZSDKLibrary.Model.Server;
using System;
using System.Linq;

namespace DordeVia.Model.Client.EMV
{
    /// <summary>
    /// Get kernel version
    /// </summary>
    public class CommandGetKernelVersion : ClientCommandTargeted
    {
        /// <summary>
        /// Leaves the target and callbacks unset, since the base gets no arguments.
        /// </summary>
        public CommandGetKernelVersion()
        { }

        /// <summary>
        /// Initialize from contructor
        /// </summary>
        /// <param name="getTargetAction"></param>
        /// <param name="getTargetIdentifierAction"></param>
        /// <param name="receiveResponseAction"></param>
        /// <param name="commandFinishedAction"></param>
        public CommandGetKernelVersion(Func<string> getTargetAction, Func<string> getTargetIdentifierAction = null,
            EventHandler receiveResponseAction = null, EventHandler<ResponseStatus> commandFinishedAction = null)
            : base(getTargetAction, getTargetIdentifierAction, receiveResponseAction, commandFinishedAction)
        { }

        /// <summary>
        /// Returns the the kernel version
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ServerReponseDataString CurrentResponsePayload
        {
            get
            {
                // A payload of another type reads as null, and a null CurrentResponse throws here.
                return CurrentResponse.Payload as ServerReponseDataString;
            }
        }
    }
}
