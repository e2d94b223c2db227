/*
 * Requests the kernel check value from the reader picked by the target resolver. Only target and
 * callback delegates are forwarded to the base, no data is attached, and CurrentResponsePayload
 * returns the answer as a string response.
 */
using MilaRexZSDKLibrary.Model.Client;
using MilaRexZSDKLibrary.Model.Server;
using System;
using System.Linq;

namespace DordeVia.Model.Client.EMV
{
    /// <summary>
    /// Get kernel CRC
    /// </summary>
    public class CommandGetKernelCheckValue : ClientCommandTargeted
    {
        /// <summary>
        /// No target resolver or callbacks reach the base from this form.
        /// </summary>
        public CommandGetKernelCheckValue()
        { }

        /// <summary>
        /// Initialize from contructor
        /// </summary>
        /// <param name="getTargetAction"></param>
        /// <param name="getTargetIdentifierAction"></param>
        /// <param name="receiveResponseAction"></param>
        /// <param name="commandFinishedAction"></param>
        public CommandGetKernelCheckValue(Func<string> getTargetAction, Func<string> getTargetIdentifierAction = null,
            EventHandler receiveResponseAction = null, EventHandler<ResponseStatus> commandFinishedAction = null)
            : base(getTargetAction, getTargetIdentifierAction, receiveResponseAction, commandFinishedAction)
        { }

        /// <summary>
        /// Returns the the CRC for the kernel
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ServerReponseDataString CurrentResponsePayload
        {
            get
            {
                // Returns null unless the payload is a string response, and throws if
                // CurrentResponse is null.
                return CurrentResponse.Payload as ServerReponseDataString;
            }
        }
    }
}
