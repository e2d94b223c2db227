using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace DordeVia.Model.Client.DeviceInfo
{
	/// <summary>
	/// Immutable holder for the four user interface bytes; values are sent unchanged under "Data".
	/// </summary>
	public class MiscControlUserInterfaceRequest
	{
		/// <summary>
		/// No validation is done, so the caller must supply codes the terminal accepts for message,
		/// beep and LED fields.
		/// </summary>
		public MiscControlUserInterfaceRequest(byte lcdMessage, byte beepIndicator, byte ledSelector, byte ledSwitch)
		{
			LcdMessage = lcdMessage;
			BeepIndicator = beepIndicator;
			LedSelector = ledSelector;
			LedSwitch = ledSwitch;
		}

		public byte LcdMessage { get; private set; }
		public byte BeepIndicator { get; private set; }
		public byte LedSelector { get; private set; }
		public byte LedSwitch { get; private set; }
	}
	/// <summary>
	/// This command will allow the ts3 firmware to use a customer message in LCD and control any buzzer beeps and indicator led lights.
	/// </summary>
	public class CommandMiscControlUserInterface : ClientCommandTargeted
	{
		/// <summary>
		/// Parameterless constructor attaches no "Data" entry; only the full constructor sends a
		/// request.
		/// </summary>
		public CommandMiscControlUserInterface()
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="CommandMiscControlUserInterface"/> class.
		/// </summary>
		public CommandMiscControlUserInterface(Func<string> getTargetAction, MiscControlUserInterfaceRequest data,
			Func<string> getTargetIdentifierAction = null,
			EventHandler receiveResponseAction = null,
			EventHandler<ResponseStatus> commandFinishedAction = null):
			base(getTargetAction, getTargetIdentifierAction,
				receiveResponseAction, commandFinishedAction)
		{
			// The request object itself is attached, so its public property names become the
			// serialized field names; renaming them changes what is sent.
			_attachedContent.Add("Data", data);
		}
	}
}
