using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace DordeVia.Model.Client.Transactions
{
	/// <summary>
	/// This command into a Acceptance driver authenticate transaction state [Deprecated. Use API given in APDUCommands.h].
	/// </summary>
	public class CommandAuthenticateTransaction : ClientCommandTargeted
	{
		public CommandAuthenticateTransaction()
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="CommandAuthenticateTransaction"/> class.
		/// </summary>
		public CommandAuthenticateTransaction(Func<string> getTargetAction,
			Func<string> getTargetIdentifierAction = null, 
            EventHandler receiveResponseAction = null, 
            EventHandler<ResponseStatus> commandFinishedAction = null) : 
            base(getTargetAction, getTargetIdentifierAction, 
                receiveResponseAction, commandFinishedAction)
        {
			// Fixed ten second wait, as no timeout value is taken from the caller.
			_timeout = new TimeSpan(0, 0, 10);
		}

		public override IServerResponseData GetResponse(object response)
		{
			IServerResponseData result = null;
			if (response != null)
			{
				// The reply uses the same StartTransactionResponseData shape as activate; a null
				// response gives a null result.
				result = JObject.FromObject(response).ToObject<StartTransactionResponseData>();
			}
			return result;
		}

		/// <summary>
		/// Ignored by JSON so the response payload stays out of the serialized command.
		/// </summary>
		[JsonIgnore]
		public StartTransactionResponseData CurrentResponsePayload
		{
			get
			{
				// Null when the stored payload has a different type.
				return (CurrentResponse.Payload as StartTransactionResponseData);
			}
		}
	}
}
