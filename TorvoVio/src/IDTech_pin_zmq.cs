/*
 * Holds one shared IDTech_pin_zmq instance, created on first read of SharedController or by
 * calling initSC; the class declares no other members, so the instance carries no state.
 */
using IDTechSDK;


namespace TorvoVio {
	public class IDTech_pin_zmq {
		#region Singleton
		public static volatile IDTech_pin_zmq sharedController;

		public static void initSC()
		{
			var _ = SharedController;
		}

        public static IDTech_pin_zmq SharedController
        {
            get
            {
                if (sharedController == null)
                {
                    if (sharedController == null)
                    {
                        sharedController = new IDTech_pin_zmq();
                    }
                }
                return sharedController;
            }
		}
		#endregion
	}

}
