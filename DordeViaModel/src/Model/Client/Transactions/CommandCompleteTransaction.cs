using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace DordeVia.Model.Client.Transactions
{
	/// <summary>
	/// This command allows the SDK to send a finalize transaction to a Acceptance driver [Deprecated. Use API given in APDUCommands.h].
	/// </summary>
	public class CommandCompleteTransaction : ClientCommandTargeted
	{
		public CommandCompleteTransaction()
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="CommandCompleteTransaction"/> class.
		/// </summary>
		public CommandCompleteTransaction(Func<string> getTargetAction, bool wentOnline, byte[] authCode,
			Func<string> getTargetIdentifierAction = null, 
            EventHandler receiveResponseAction = null, 
            EventHandler<ResponseStatus> commandFinishedAction = null) : 
            base(getTargetAction, getTargetIdentifierAction, 
                receiveResponseAction, commandFinishedAction)
        {
			// Ten second timeout for the finalize step.
			_timeout = new TimeSpan(0, 0, 10);
			dynamic payLoad = new JObject();
			payLoad.WentOnline = wentOnline;
			// Bytes are sent as a JArray of ints; a null authCode throws before anything is
			// attached.
			payLoad.AuthCode = new JArray(authCode.Select(s => (int) s).ToList());
			_attachedContent.Add("Data", payLoad);
		}

		public override IServerResponseData GetResponse(object response)
		{
			IServerResponseData result = null;
			if (response != null)
			{
				// Completion replies are read as StartTransactionResponseData, the same shape as
				// activate and authenticate; null input returns null.
				result = JObject.FromObject(response).ToObject<StartTransactionResponseData>();
			}
			return result;
		}

		[JsonIgnore]
		public StartTransactionResponseData CurrentResponsePayload
		{
			get
			{
				// Null if the payload is another type.
				return (CurrentResponse.Payload as StartTransactionResponseData);
			}
		}
	}
}
