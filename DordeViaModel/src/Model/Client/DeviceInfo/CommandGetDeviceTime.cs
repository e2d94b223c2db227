/*
 * Reads the clock of a targeted reader. The constructors only forward target and callback
 * delegates to the base. GetResponse decodes the raw reply into ServerResponseDataDateTime, and
 * CurrentResponsePayload returns that decoded value typed.
 */
using MilaRexZSDKLibrary.Model.Client;
using MilaRexZSDKLibrary.Model.Server;
using System;
using System.Linq;

namespace DordeVia.Model.Client.DeviceInfo
{
    /// <summary>
    /// Unlike the object-shaped replies of the other device queries, this one decodes an array.
    /// </summary>
    public class CommandGetDeviceTime : ClientCommandTargeted
    {
        /// <summary>
        /// The base receives no target resolver or callbacks from this form.
        /// </summary>
        public CommandGetDeviceTime()
        { }

        /// <summary>
        /// Initialize from contructor
        /// </summary>
        /// <param name="getTargetAction"></param>
        /// <param name="getTargetIdentifierAction"></param>
        /// <param name="receiveResponseAction"></param>
        /// <param name="commandFinishedAction"></param>
        public CommandGetDeviceTime(Func<string> getTargetAction, Func<string> getTargetIdentifierAction = null, EventHandler receiveResponseAction = null, EventHandler<ResponseStatus> commandFinishedAction = null) : base(getTargetAction, getTargetIdentifierAction, receiveResponseAction, commandFinishedAction)
        { }


        /// <summary>
        /// Convert response to ServerResponseDataDateTime
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public override IServerResponseData GetResponse(Object response)
        {
            IServerResponseData responseData = null;

            if (response != null)
            {
                // The time arrives as a JArray; as yields null for any other type, so such a reply
                // reaches ServerResponseDataDateTime as null.
                responseData = new ServerResponseDataDateTime(response as Newtonsoft.Json.Linq.JArray);
            }

            return responseData;
        }

        /// <summary>
        /// Try to get the payload of the CurrentResponse
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ServerResponseDataDateTime CurrentResponsePayload
        {
            get
            {
                // Null when the payload was not decoded as a date-time, and the access throws if
                // CurrentResponse is null.
                return CurrentResponse.Payload as ServerResponseDataDateTime;
            }
        }
    }
}
