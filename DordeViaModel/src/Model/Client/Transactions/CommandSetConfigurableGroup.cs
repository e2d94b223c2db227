using MilaRexZSDKLibrary.Model.Server;
using System;
using System.Threading.Tasks;

namespace DordeVia.Model.Client.Transactions
{
	/*  ENQUEUE COMMAND TO SET CONFIGURABLE GROUP  -------------------------------
		Description  : This command sets configurable group
		Command      : ZSDK
		Arguments    : 
					   SET CONFIGURABLE GROUP   {TAGS}*/

	/// <summary>
	/// This command allows the SDK to set runtime configuration of the terminal [Parallel commands will be rejected].
	/// </summary>
	public class CommandSetConfigurableGroup : ClientCommandTargeted
	{
		/// <summary>
		/// Parameterless constructor attaches no tags.
		/// </summary>
		public CommandSetConfigurableGroup()
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="CommandSetConfigurableGroup"/> class.
		/// </summary>
		public CommandSetConfigurableGroup(Func<string> getTargetAction, byte[] tags,
			Func<string> getTargetIdentifierAction = null, 
            EventHandler receiveResponseAction = null, 
            EventHandler<ResponseStatus> commandFinishedAction = null) : 
            base(getTargetAction, getTargetIdentifierAction, 
                receiveResponseAction, commandFinishedAction)
        {
			// The raw byte array is attached as is, unlike other commands that turn bytes into a
			// JArray of ints; a null array is stored without a check.
			_attachedContent.Add("Data", tags);
		}
	}
}
