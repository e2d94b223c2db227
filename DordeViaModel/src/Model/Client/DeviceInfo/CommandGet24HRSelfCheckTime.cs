/*
 * Fetches the reader's daily self-check time. The constructors only hand target and callback
 * delegates to the base. GetResponse turns the raw reply object into
 * ServerResponseDataSelfCheckTime, which CurrentResponsePayload then returns typed.
 */
using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json.Linq;
using System;
using MilaRexZSDKLibrary.Model.Client;

namespace DordeVia.Model.Client.DeviceInfo
{
    /// <summary>
    /// Get self check time
    /// </summary>
    public class CommandGet24HRSelfCheckTime : ClientCommandTargeted
    {
        /// <summary>
        /// Passes no target resolver or callbacks to the base.
        /// </summary>
        public CommandGet24HRSelfCheckTime()
        { }

        /// <summary>
        /// Initialize from contructor
        /// </summary>
        /// <param name="getTargetAction"></param>
        /// <param name="getTargetIdentifierAction"></param>
        /// <param name="receiveResponseAction"></param>
        /// <param name="commandFinishedAction"></param>
        public CommandGet24HRSelfCheckTime(Func<string> getTargetAction, Func<string> getTargetIdentifierAction = null, EventHandler receiveResponseAction = null, EventHandler<ResponseStatus> commandFinishedAction = null) : base(getTargetAction, getTargetIdentifierAction, receiveResponseAction, commandFinishedAction)
        {
        }

        /// <summary>
        /// Convert response back to ServerResonseDataSelfCheckTime
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public override IServerResponseData GetResponse(Object response)
        {
            IServerResponseData responseData = null;

            // A null reply gives a null result without building a data object.
            if (response != null)
            {
                // The reply goes straight to ServerResponseDataSelfCheckTime; as yields null for
                // anything that is not a JObject, so a non-object reply reaches that constructor
                // as null.
                responseData = new ServerResponseDataSelfCheckTime(response as JObject);
            }

            return responseData;
        }

        /// <summary>
        /// Try to get the payload of the CurrentResponse
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ServerResponseDataSelfCheckTime CurrentResponsePayload
        {
            get
            {
                // Null if the payload came from some other decoding, and the access throws if
                // CurrentResponse is null.
                return CurrentResponse.Payload as ServerResponseDataSelfCheckTime;
            }
        }
    }
}
