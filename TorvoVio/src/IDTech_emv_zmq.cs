/*
 * Reads three values from an EMV kernel on a connected device: its version, its check value and
 * its configuration check value. Each method sends a typed command through the PeripheralDevice
 * passed as zmq, blocks in VeltaZo.WaitForResponse and turns the response status into a
 * RETURN_CODE. One shared instance is reached through SharedController.
 */
using IDTechSDK;

using MilaRexZSDKLibrary.Model.Server;

namespace TorvoVio {
    public class IDTech_emv_zmq {
		#region Singleton
		public static volatile IDTech_emv_zmq sharedController;

		/// <summary>
		/// Only reads SharedController, so the instance exists before the first real caller needs
		/// it.
		/// </summary>
		public static void initSC()
		{
			var _ = SharedController;
		}

        public static IDTech_emv_zmq SharedController
        {
            get
            {
                if (sharedController == null)
                {
                    if (sharedController == null)
                    {
                        sharedController = new IDTech_emv_zmq();
                    }
                }
                return sharedController;
            }
		}
		#endregion

		/// <summary>
		/// zmq must be a DordeVia.Model.PeripheralDevice, or the cast throws; response is written
		/// only on success and is left as passed in otherwise.
		/// </summary>
		public RETURN_CODE emv_getEMVKernelVersion (ref string response, object zmq)
		{
			DordeVia.Model.Client.EMV.CommandGetKernelVersion command = ((DordeVia.Model.PeripheralDevice)zmq).SendCommand<DordeVia.Model.Client.EMV.CommandGetKernelVersion> ();
			// Blocks this thread until the command finishes or times out.
			VeltaZo.WaitForResponse (command);
			if (command == null ||  command.CurrentResponse == null)
			{
				return (RETURN_CODE)0x2107;	
			}

			// Non-success statuses are offset into a fixed range: a status whose numeric value is
			// 3 yields 0xDE03.
			RETURN_CODE result = (RETURN_CODE)((int)command.CurrentResponse.Status + 0xDE00);

			if (command.CurrentResponse.Status == ResponseStatus.Success)
            {
				response = command.CurrentResponse.Payload.ToString ();
				result = RETURN_CODE.RETURN_CODE_DO_SUCCESS;
			}
			
			return result;

		}

		/// <summary>
		/// Same send, wait and status mapping as emv_getEMVKernelVersion, for the kernel check
		/// value.
		/// </summary>
		public RETURN_CODE emv_getEMVKernelCheckValue (ref string response, object zmq)
		{
			DordeVia.Model.Client.EMV.CommandGetKernelCheckValue command = ((DordeVia.Model.PeripheralDevice)zmq).SendCommand<DordeVia.Model.Client.EMV.CommandGetKernelCheckValue> ();
			VeltaZo.WaitForResponse (command);
			if (command == null ||  command.CurrentResponse == null)
			{
				return (RETURN_CODE)0x2107;	
			}

			RETURN_CODE result = (RETURN_CODE)((int)command.CurrentResponse.Status + 0xDE00);

			if (command.CurrentResponse.Status == ResponseStatus.Success)
			{
				response = command.CurrentResponse.Payload.ToString ();
				result = RETURN_CODE.RETURN_CODE_DO_SUCCESS;
			}
			
			return result;

		}

		/// <summary>
		/// Same pattern again, for the configuration check value.
		/// </summary>
		public RETURN_CODE emv_getEMVConfigurationCheckValue (ref string response, object zmq)
		{
			DordeVia.Model.Client.EMV.CommandGetConfigurationCheckValue command = ((DordeVia.Model.PeripheralDevice)zmq).SendCommand<DordeVia.Model.Client.EMV.CommandGetConfigurationCheckValue> ();
			VeltaZo.WaitForResponse (command);
			if (command == null ||  command.CurrentResponse == null)
			{
				return (RETURN_CODE)0x2107;	
			}

			RETURN_CODE result = (RETURN_CODE)((int)command.CurrentResponse.Status + 0xDE00);

			if (command.CurrentResponse.Status == ResponseStatus.Success)
			{
				response = command.CurrentResponse.Payload.ToString ();
				result = RETURN_CODE.RETURN_CODE_DO_SUCCESS;
			}
			
			return result;
		}




    }

}
