using MilaRexZSDKLibrary.Model.Server;
using System;
using System.Threading.Tasks;

namespace DordeVia.Model.Client.Transactions
{
	/// <summary>
	/// This command returns the commands of terminal whether to auto authenticate a card or not [Parallel commands will be rejected].
	/// </summary>
	public class CommandGetAutoAuthenticate : ClientCommandTargeted
	{
		public CommandGetAutoAuthenticate()
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="CommandGetAutoAuthenticate"/> class.
		/// </summary>
		public CommandGetAutoAuthenticate(Func<string> getTargetAction,
			Func<string> getTargetIdentifierAction = null, 
            EventHandler receiveResponseAction = null, 
            EventHandler<ResponseStatus> commandFinishedAction = null) : 
            base(getTargetAction, getTargetIdentifierAction, 
                receiveResponseAction, commandFinishedAction)
        {
		}

		/// <summary>
		/// The reply is a boolean payload and is kept out of the serialized command.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		public ServerResponseDataBool CurrentResponsePayload
		{
			get
			{
				// Null when the payload is not ServerResponseDataBool.
				return (CurrentResponse.Payload as ServerResponseDataBool);
			}
		}
	}
}
