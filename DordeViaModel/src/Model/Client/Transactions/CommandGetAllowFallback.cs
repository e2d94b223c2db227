using MilaRexZSDKLibrary.Model.Server;
using System;
using System.Threading.Tasks;

namespace DordeVia.Model.Client.Transactions
{
	/// <summary>
	/// This command returns the 'allow fallback' status of the terminal [Parallel commands will be rejected].
	/// </summary>
	public class CommandGetAllowFallback : ClientCommandTargeted
	{
		/// <summary>
		/// Only this constructor can be used without an exception.
		/// </summary>
		public CommandGetAllowFallback()
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="CommandGetAllowFallback"/> class.
		/// </summary>
		public CommandGetAllowFallback(Func<string> getTargetAction,
			Func<string> getTargetIdentifierAction = null,
            EventHandler receiveResponseAction = null, 
            EventHandler<ResponseStatus> commandFinishedAction = null) : 
            base(getTargetAction, getTargetIdentifierAction, 
                receiveResponseAction, commandFinishedAction)
        {
			// Every targeted construction throws, so this command cannot be queued with a target.
			throw new ZSDKNoimplementationException("Did not implement");
		}
	}
}
