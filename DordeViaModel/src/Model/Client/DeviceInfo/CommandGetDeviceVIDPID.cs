/*
 * Reads a targeted reader's USB vendor and product IDs. The constructors only forward delegates to
 * the base. GetResponse wraps the raw reply object in ServerResponseDataDeviceVIDPID, which
 * CurrentResponsePayload then returns without further conversion.
 */
using MilaRexZSDKLibrary.Model.Server;
using System;
using MilaRexZSDKLibrary.Model.Client;

namespace DordeVia.Model.Client.DeviceInfo
{
    /// <summary>
    /// Targeted command whose reply is decoded from a JSON object rather than read as plain text.
    /// </summary>
    public class CommandGetDeviceVIDPID : ClientCommandTargeted
    {


        /// <summary>
        /// No target resolver or callbacks reach the base here.
        /// </summary>
        public CommandGetDeviceVIDPID()
        { }

        /// <summary>
        /// Initialize from contructor
        /// </summary>
        /// <param name="getTargetAction"></param>
        /// <param name="getTargetIdentifierAction"></param>
        /// <param name="receiveResponseAction"></param>
        /// <param name="commandFinishedAction"></param>
        public CommandGetDeviceVIDPID(Func<string> getTargetAction, Func<string> getTargetIdentifierAction = null, EventHandler receiveResponseAction = null, EventHandler<ResponseStatus> commandFinishedAction = null) : base(getTargetAction, getTargetIdentifierAction, receiveResponseAction, commandFinishedAction)
        { }



        /// <summary>
        /// Convert response back to ServerResponseDataDeviceVIDPID
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public override IServerResponseData GetResponse(Object response)
        {
            IServerResponseData responseData = null;

            // A null reply leaves the result null and skips decoding.
            if (response != null)
            {
                // as yields null unless the reply is a JObject, so any other shape reaches the
                // ServerResponseDataDeviceVIDPID constructor as null.
                responseData = new ServerResponseDataDeviceVIDPID(response as Newtonsoft.Json.Linq.JObject);
            }

            return responseData;
        }

        /// <summary>
        /// Try to get the payload of the CurrentResponse
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ServerResponseDataDeviceVIDPID CurrentResponsePayload
        {
            get
            {
                // Null for a payload of another type, and an exception when CurrentResponse is
                // null.
                return CurrentResponse.Payload as ServerResponseDataDeviceVIDPID;
            }
        }

    }
}
