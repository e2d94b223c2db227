/*
 * Asks a targeted reader for detail on its contact EMV L2 kernel version. The command sends no
 * data of its own; the constructor only forwards target and callback delegates to the base, and
 * the reply is read as a string payload.
 */
using MilaRexZSDKLibrary.Model.Client;
using MilaRexZSDKLibrary.Model.Server;
using System;
using System.Linq;

namespace DordeVia.Model.Client.EMV
{
    /// <summary>
    /// Get contact EMVL2 kernel version detail
    /// </summary>
    public class CommandGetContactEMVL2KernelVersionDetail : ClientCommandTargeted
    {
        /// <summary>
        /// Builds the command with no target or callbacks given to the base.
        /// </summary>
        public CommandGetContactEMVL2KernelVersionDetail()
        { }

        /// <summary>
        /// Initialize from contructor
        /// </summary>
        /// <param name="getTargetAction"></param>
        /// <param name="getTargetIdentifierAction"></param>
        /// <param name="receiveResponseAction"></param>
        /// <param name="commandFinishedAction"></param>
        public CommandGetContactEMVL2KernelVersionDetail(Func<string> getTargetAction, Func<string> getTargetIdentifierAction = null, EventHandler receiveResponseAction = null, EventHandler<ResponseStatus> commandFinishedAction = null)
            : base(getTargetAction, getTargetIdentifierAction, receiveResponseAction, commandFinishedAction)
        { }

        /// <summary>
        /// Returns the the Contact EMVL2 kernel version detail
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ServerReponseDataString CurrentResponsePayload
        {
            get
            {
                // The cast gives null for a payload of any other type, and the access throws if
                // CurrentResponse is null.
                return CurrentResponse.Payload as ServerReponseDataString;
            }
        }
    }
}
