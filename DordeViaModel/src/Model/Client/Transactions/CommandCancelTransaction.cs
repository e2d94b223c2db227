using System;
using MilaRexZSDKLibrary.Model.Server;

namespace DordeVia.Model.Client.Transactions
{
	/// <summary>
	/// This allows the SDK to cancel a Acceptance driver transaction state [Deprecated. Use API given in APDUCommands.h].
	/// </summary>
	public class CommandCancelTransaction : ClientCommandTargeted
	{
		public CommandCancelTransaction()
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="CommandCancelTransaction"/> class.
		/// </summary>
		public CommandCancelTransaction(Func<string> getTargetAction, bool resetTransaction = true,
			Func<string> getTargetIdentifierAction = null, 
            EventHandler receiveResponseAction = null, 
            EventHandler<ResponseStatus> commandFinishedAction = null) : 
            base(getTargetAction, getTargetIdentifierAction, 
                receiveResponseAction, commandFinishedAction)
        {
			// Ten second wait regardless of the reset choice.
			_timeout = new TimeSpan(0, 0, 10);
			// The flag is sent as the integer 1 or 0 rather than a JSON boolean.
			if (resetTransaction)
			{
				_attachedContent.Add("Data", 1);
			}
			else
			{
				_attachedContent.Add("Data", 0);
			}
			
		}
	}
}
