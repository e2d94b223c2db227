/*
 * Reads the Ethernet MAC address of the reader picked by the target resolver. Construction only
 * hands target and callback delegates to the base. GetResponse wraps the raw reply object in
 * ServerResponseDataMacAddress, which CurrentResponsePayload returns typed.
 */
using MilaRexZSDKLibrary.Model.Server;
using System;
using MilaRexZSDKLibrary.Model.Client;

namespace DordeVia.Model.Client.DeviceInfo
{
    /// <summary>
    /// The reply is a JSON object that GetResponse turns into a typed MAC-address value.
    /// </summary>
    public class CommandGetEthernetMacAddress : ClientCommandTargeted
    {


        /// <summary>
        /// Passes no target or callbacks to the base.
        /// </summary>
        public CommandGetEthernetMacAddress()
        { }

        /// <summary>
        /// Initialize from contructor
        /// </summary>
        /// <param name="getTargetAction"></param>
        /// <param name="getTargetIdentifierAction"></param>
        /// <param name="receiveResponseAction"></param>
        /// <param name="commandFinishedAction"></param>
        public CommandGetEthernetMacAddress(Func<string> getTargetAction, Func<string> getTargetIdentifierAction = null, EventHandler receiveResponseAction = null, EventHandler<ResponseStatus> commandFinishedAction = null) : base(getTargetAction, getTargetIdentifierAction, receiveResponseAction, commandFinishedAction)
        { }



        /// <summary>
        /// Convert response back to ServerResponseDataMacAddress
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public override IServerResponseData GetResponse(Object response)
        {
            IServerResponseData responseData = null;

            // Without a reply, the result stays null and nothing is constructed.
            if (response != null)
            {
                // Only a JObject reply survives the as cast; any other type reaches
                // ServerResponseDataMacAddress as null.
                responseData = new ServerResponseDataMacAddress(response as Newtonsoft.Json.Linq.JObject);
            }

            return responseData;
        }

        /// <summary>
        /// Try to get the payload of the CurrentResponse
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ServerResponseDataMacAddress CurrentResponsePayload
        {
            get
            {
                // Returns null unless the payload is MAC-address data, and throws if
                // CurrentResponse is null.
                return CurrentResponse.Payload as ServerResponseDataMacAddress;
            }
        }

    }
}
