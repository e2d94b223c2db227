/*
 * Sends an online authorization result (status code, auth code, transaction date and time) to the
 * targeted device under "Data" with a 10-second timeout, and reads the reply as
 * ServerResponseDataLong.
 */
using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace DordeVia.Model.Client.Transactions
{
	/// <summary>
	/// This command allows the SDK to Display the response to online authorization request.
	/// </summary>
	public class CommandDisplayOnlineAuth : ClientCommandTargeted
	{
		public CommandDisplayOnlineAuth()
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="CommandDisplayOnlineAuth"/> class.
		/// </summary>
		public CommandDisplayOnlineAuth(Func<string> getTargetAction, byte statusCode, byte[] onlineAuthCode, byte[] transactionDate,
			byte[] transactionTime, Func<string> getTargetIdentifierAction = null, 
            EventHandler receiveResponseAction = null, 
            EventHandler<ResponseStatus> commandFinishedAction = null) : 
            base(getTargetAction, getTargetIdentifierAction, 
                receiveResponseAction, commandFinishedAction)
        {
			_timeout = new TimeSpan(0, 0, 10);
			dynamic payLoad = new JObject();
			// Cast so the status code becomes a JSON number.
			payLoad.StatusCode = (int)statusCode;
			// Each byte array becomes a JSON array of ints, so {0x12, 0x05} gives [18, 5]; a null
			// array throws before anything is attached.
			payLoad.OnlineAuthCode = new JArray(onlineAuthCode.Select(s => (int) s).ToList());
			payLoad.TransactionDate = new JArray(transactionDate.Select(s => (int) s).ToList());
			payLoad.TransactionTime = new JArray(transactionTime.Select(s => (int) s).ToList());
			_attachedContent.Add("Data", payLoad);
		}

		[JsonIgnore]
		public ServerResponseDataLong CurrentResponsePayload
		{
			get
			{
				// Null when the payload is another type.
				return (CurrentResponse.Payload as ServerResponseDataLong);
			}
		}
	}
}
