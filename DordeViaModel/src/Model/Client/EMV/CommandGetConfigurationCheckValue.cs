/*
 * Reads the configuration check value from the reader chosen by the target resolver. The command
 * adds no data of its own; target and callbacks go to the base, and the reply comes back as a
 * string through CurrentResponsePayload.
 */
using MilaRexZSDKLibrary.Model.Client;
using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace DordeVia.Model.Client.EMV
{
    /// <summary>
    /// Get Configuration Check Value
    /// </summary>
    public class CommandGetConfigurationCheckValue : ClientCommandTargeted
    {
        /// <summary>
        /// Passes nothing to the base, so no target resolver or callbacks are set.
        /// </summary>
        public CommandGetConfigurationCheckValue()
        { }

        /// <summary>
        /// Initialize from contructor
        /// </summary>
        /// <param name="getTargetAction"></param>
        /// <param name="getTargetIdentifierAction"></param>
        /// <param name="receiveResponseAction"></param>
        /// <param name="commandFinishedAction"></param>
        public CommandGetConfigurationCheckValue(Func<string> getTargetAction, Func<string> getTargetIdentifierAction = null, EventHandler receiveResponseAction = null, EventHandler<ResponseStatus> commandFinishedAction = null)
            : base(getTargetAction, getTargetIdentifierAction, receiveResponseAction, commandFinishedAction)
        { }

        /// <summary>
        /// Returns the configuration check value
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ServerReponseDataString CurrentResponsePayload
        {
            get
            {
                // as yields null when the payload holds another type, and a null CurrentResponse
                // makes this throw.
                return CurrentResponse.Payload as ServerReponseDataString;
            }
        }
    }
}
