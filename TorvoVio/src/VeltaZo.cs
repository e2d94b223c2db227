/*
 * Starts or reaches a ZSDK server as ZmqConfig directs, optionally launches a PAE server, and
 * mirrors the devices that server reports into Profile.connectionDict as IDTechComm entries,
 * raising IDT_Device connected and disconnected callbacks. Creating the singleton runs start-up in
 * order: load config, InitializeZSDKServer, InitializePAEService, updateDeviceList, initCallbacks.
 * Hot-plug events and availability changes then arrive through ProcessDeviceHotPlugEvent and
 * ZSDKServerAvailability, which refresh the devices or restart the server. guiDelegateCallback
 * turns LCD notifications into a byte message fed back to the matching comm.
 */
using IDTechSDK;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Diagnostics;
using System.IO;

using NLog;

using DordeVia.Control;
using DordeVia.Model;
using DordeVia.Model.Client;
using MilaRexZSDKLibrary.Control;
using MilaRexZSDKLibrary.Control.Interface;
using MilaRexZSDKLibrary.Model.Client;
using MilaRexZSDKLibrary.Model.Server;
using DordeVia.Model.Client.Transactions;


namespace TorvoVio
{
    public class VeltaZo
    {
		#region Singleton
		public static volatile VeltaZo sharedController;

		/// <summary>
		/// Double-checked creation under syncRoot; the constructor does all server start-up, and
		/// this returns success whether or not that start-up worked.
		/// </summary>
		public static RETURN_CODE InitController()
		{
			if (sharedController == null)
			{
				lock (syncRoot)
				{
					if (sharedController == null)
					{
						sharedController = new VeltaZo();
					}
				}
			}
			return RETURN_CODE.RETURN_CODE_DO_SUCCESS;
		}

        public static void initSC()
        {
            var _ = SharedController;
        }

        public static VeltaZo SharedController
        {
            get
            {
                if (sharedController == null)
                {
                    InitController();
                }
                return sharedController;
            }
        }
        #endregion

        private static NLog.Logger log = Profile.logManager.GetCommonLogger();

		private static object syncRoot = new object();

		public static ObservableCollection<PeripheralDevice> Devices { get; private set; }
		/// <summary>
		/// Loaded by the constructor; InitializeZSDKServer and InitializePAEService read its flags
		/// directly, so they need the constructor to have run first.
		/// </summary>
		private static ZmqConfig config = null;

		/// <summary>
		/// For each connected device with no comm of its ID, creates and registers an IDTechComm;
		/// with exactly one, rebinds that comm to the current device object. Other devices are left
		/// alone. Callbacks for new devices are raised after both locks are released.
		/// </summary>
		public void updateDeviceList()
		{
			// A null or empty list adds nothing and raises no callbacks.
			if (Devices == null || Devices.Count == 0)
				return;

			List<PeripheralDevice> newDevices = new List<PeripheralDevice>();
			lock (Devices)
			{
				foreach (var device in Devices)
				{
					lock (Profile.connectionDict)
					{
						if (Profile.connectionDict.Where(x => x.ident.Equals(device.ID)).Count() == 0 && device.Connected)
						{
							IDTechComm iComm = new IDTechComm(device.ID, IDT_DEVICE_Types.IDT_DEVICE_zmq, DEVICE_INTERFACE_Types.DEVICE_INTERFACE_USB, DEVICE_PROTOCOL_Types.DEVICE_PROTOCOL_GRASSHOPPER, 0, device);

							Profile.connectionDict.Add(iComm);
							newDevices.Add(device);
						}
						else if (Profile.connectionDict.Where(x => x.ident.Equals(device.ID)).Count() == 1 && device.Connected)
						{
							//Set this above incase we get any data before our connected event is raised
							IDTechComm comm = Profile.getComm(device.ID);
							if (comm != null)
								comm.zmqDevice = device;
						};
					}
				}
			}

			foreach(PeripheralDevice newDevice in newDevices)
			{
				// Only the first device seen while the type is unknown becomes the current device;
				// later ones just raise the connected callback.
				if (IDT_Device.getDeviceType() == IDT_DEVICE_Types.IDT_DEVICE_UNKNOWN)
				{
					IDT_Device.setDeviceType(IDT_DEVICE_Types.IDT_DEVICE_zmq, DEVICE_INTERFACE_Types.DEVICE_INTERFACE_USB, newDevice.ID);
				}
				IDT_Device.sendCallbackConnected(IDT_DEVICE_Types.IDT_DEVICE_zmq, newDevice.SerialNumber, newDevice.ID);
				
			}

		}


		public static void initCallbacks()
		{
			Delegates.setGuiResultDelegate(guiDelegateCallback);
			Delegates.setCommDelegate(ServerCommDelegate);
		}

		private static void ServerCommDelegate(string msg)
		{
			IDT_Device.sendCallbackMessage(msg);
		}

		/// <summary>
		/// Serializes the LCD part of a GUI notification for the comm named by ident: mode byte,
		/// each length as two bytes low byte first, then each value, with display entries between.
		/// For example a TimeoutLength of 0x0102 is written as 0x02, 0x01.
		/// </summary>
		public static void guiDelegateCallback(GuiNotificationInfo data, string ident)
		{
			IDTechComm comm = Profile.getComm(ident);

			// Notifications for an ident with no registered comm are dropped.
			if (comm == null)
				return;

			if (data != null && data.LcdInfo != null && data.LcdInfo.DisplayMessageControlInfoList != null)
			{
				// The static buffer is reused from position 0 on each call; a message over 1000
				// bytes throws IndexOutOfRangeException.
				lcdPos = 0;

				lcdBuffer[lcdPos++] = data.LcdInfo.DisplayMode;
				lcdBuffer[lcdPos++] = (byte)((data.LcdInfo.TimeoutLength) & 0xFF);
				lcdBuffer[lcdPos++] = (byte)((data.LcdInfo.TimeoutLength >> 8) & 0xFF);

				foreach(byte b in data.LcdInfo.TimeoutValue)
				{
					lcdBuffer[lcdPos++] = b;
				}

				lcdBuffer[lcdPos++] = (byte)((data.LcdInfo.DisplayMessageLanguageLength) & 0xFF);
				lcdBuffer[lcdPos++] = (byte)((data.LcdInfo.DisplayMessageLanguageLength >> 8) & 0xFF);
				foreach (byte b in IDTechSDK.Common.EncodeStringToBytes(data.LcdInfo.DisplayMessageLanguage))
				{
					lcdBuffer[lcdPos++] = b;
						
				}
				lcdBuffer[lcdPos++] = (byte)((data.LcdInfo.DisplayMessageControlLength) & 0xFF);
				lcdBuffer[lcdPos++] = (byte)((data.LcdInfo.DisplayMessageControlLength >> 8) & 0xFF);

				foreach (DisplayMessageControlInfo info in data.LcdInfo.DisplayMessageControlInfoList)
				{
					if (info.IsLCDCode)
					{
						info.Line += 128;
					}

					lcdBuffer[lcdPos++] = info.Line;
					if (info.IsLCDCode)
					{
						lcdBuffer[lcdPos++] = info.LcdCode;
					}
					else
					{
						foreach (byte b in IDTechSDK.Common.EncodeStringToBytes(info.LcdMessage))
						{
							lcdBuffer[lcdPos++] = b;
						}
					}

					lcdBuffer[lcdPos++] = 0x1C;
				}

				lcdBuffer[lcdPos++] = (byte)((data.LcdInfo.BackLightTimerLength) & 0xFF);
				lcdBuffer[lcdPos++] = (byte)((data.LcdInfo.BackLightTimerLength >> 8) & 0xFF);
				foreach (byte b in data.LcdInfo.BackLightTimerValue)
				{
					lcdBuffer[lcdPos++] = b;
				}



				byte[] msg = new byte[lcdPos];
				Array.Copy(lcdBuffer, msg, lcdPos);
				byte[] grsiP2 = Common.grsiP2Command(97, 1, msg, false);
				// Feeds the wrapped message into the comm's receive path as if the device had sent
				// it.
				comm.DataReceived(grsiP2);
				return;
			}
		}

        /// <summary>
        /// If ZMQ is disabled or server start-up returns false, the instance exists but nothing is
        /// started, isZSDK is untouched and no delegates are registered.
        /// </summary>
        public VeltaZo()
        {
			config = ZmqConfig.GetConfig();

            if (config != null && config.EnableZMQ == true)
            {                
                if (InitializeZSDKServer())
                {
                    IDT_Device.isZSDK = true;

                    InitializePAEService();

                    updateDeviceList();

                    initCallbacks();
                }
            }
        }

        #region Server Side Variables
        /// <summary>
        /// True when the configured path is a host or host:port rather than a local file;
        /// InitializePAEService then declines to start the PAE server.
        /// </summary>
        private static bool _zsdkServerRemoteConnection = false;
        private static Process _serverProcess = null;
        private static Process _paeProcess = null;

		/// <summary>
		/// Null until InitializeZSDKServer first runs; killZMQ uses its file name to find server
		/// processes.
		/// </summary>
		private static string zsdkServerPath = null;
		private static bool closing = false;

        #endregion

        #region private methods

		private static byte[] lcdBuffer = new byte[1000];
		private static int lcdPos = 0;

		/// <summary>
		/// Maps a server response to a RETURN_CODE: null, NoDeviceConnected and any other
		/// non-success status give DO_FAIL, DeviceBusy gives Busy, DeviceDisconnected gives
		/// STATE_OFF, Success gives DO_SUCCESS.
		/// </summary>
		public static IDTechSDK.RETURN_CODE returnCode(ServerResponse r)
		{
            if (r == null)
            {
				return RETURN_CODE.RETURN_CODE_DO_FAIL;
            }

			if (r.Status ==  ResponseStatus.NoDeviceConnected)
			{
				return RETURN_CODE.RETURN_CODE_DO_FAIL;
			}
			else if (r.Status ==  ResponseStatus.DeviceBusy)
			{
				return RETURN_CODE.RETURN_CODE_Busy;
			}
			else if (r.Status ==  ResponseStatus.DeviceDisconnected)
			{
				return RETURN_CODE.RETURN_CODE_STATE_OFF;
			}
			else if (r.Status !=  ResponseStatus.Success)
			{
				return RETURN_CODE.RETURN_CODE_DO_FAIL;
			}



			return RETURN_CODE.RETURN_CODE_DO_SUCCESS;
		}

        /// <summary>
        /// Polls every 10 ms until TaskFinished, or until the command times out, which is logged
        /// once.
        /// </summary>
        public static void WaitForResponse(ClientCommand command)
        {


			while (!command.TaskFinished)
			{
				if (command.IsTimeout)
				{
					log.Error(string.Format("Timeout in ${0}", command.GetType()));
					// After a timeout TaskFinished is still false, so callers must check the
					// command's response themselves.
					break;
				}
				System.Threading.Thread.Sleep(10);
			}
		}


		/// <summary>
		/// Called by the session when server availability changes. On loss it closes all devices,
		/// waits a second, then restarts. Skipped once killZMQ has set closing.
		/// </summary>
		public void ZSDKServerAvailability(bool available)
        {
			if (closing == true)
				return;

            if (available == false)
            {
                // Closes every device before reconnecting; the restart repeats the constructor's
                // start-up steps except initCallbacks.
                Profile.closeAllDevices();
				System.Threading.Thread.Sleep(1000);

                if (InitializeZSDKServer())
                {
					IDT_Device.isZSDK = true;

					InitializePAEService();

                    updateDeviceList();
                }
            }
        }

        /// <summary>
        /// ZmqServerPath decides the mode: an existing file is launched locally, anything else must
        /// read as host or host:port. Either way it then connects, enumerates devices, waits and
        /// fills Devices, and returns true even if enumeration timed out.
        /// </summary>
        private bool InitializeZSDKServer()
        {
			if (!config.UseZmqServer)
			{
				return false;
			}

            _zsdkServerRemoteConnection = false;
            string zsdkServer = config.ZmqServerAddress;
            
            int zsdkServerPort;

			// Default port depends on transport; a port in a remote path replaces it.
			zsdkServerPort = config.UseWebsockets ? 42502 : 42501;
			zsdkServerPath = config.ZmqServerPath;
			// An unset path becomes empty, which is neither a file nor a valid host, so it ends in
			// the error below.
			if (zsdkServerPath == null) zsdkServerPath = "";

            if (!File.Exists(zsdkServerPath))
            {
                string[] serverAndPort = zsdkServerPath.Split(':');

                // Only IPv4 addresses and DNS names pass; an IPv6 address is rejected.
                if (System.Uri.CheckHostName(serverAndPort[0]) != UriHostNameType.IPv4 && System.Uri.CheckHostName(serverAndPort[0]) != UriHostNameType.Dns)
                {
                    log.Error("Could not find zsdk server file: " + zsdkServerPath + ", please check the path and restart visual studio after correction.");
                    return false;
                }
                zsdkServer = serverAndPort[0];

                // With no port part the default stays; a non-numeric port such as host:abc fails.
                if (serverAndPort.Length > 1 && !int.TryParse(serverAndPort[1], out zsdkServerPort))
                {
                    log.Error("Could not parse zsdk server port: " + zsdkServerPath + ", please check value and restart visual studio after correction.");
                    return false;
                }
                _zsdkServerRemoteConnection = true;
            }

            else
            {
                // killZMQ sets closing; it is cleared again, so later availability losses
                // still trigger a restart.
                killZMQ();
                closing = false;
				if (config.UseWebsockets)
				{
					_serverProcess = Process.Start(zsdkServerPath, "--ws");
				}
				else
				{
					_serverProcess = Process.Start(zsdkServerPath);
				}
			}

            //Set Up the Session to Receive Pre Polling Action
			ZSDKClientSession session = ZSDKClientSession.GetInstance(new ZSDKClientProcessor());
			// Hooks pre-polling before ConnectServer so no early event is missed; unhooked first,
			// so a reconnect adds no second handler.
			session.PrePolling -= PeripheralDeviceSession.GetInstance().PrePollingAction;
			session.PrePolling += PeripheralDeviceSession.GetInstance().PrePollingAction;

			//Command List to be Executed after Connecting to the Server
			CommandEnumerateDevices commandEnumerateDevices = new CommandEnumerateDevices(PeripheralDeviceSession.GetInstance().ProcessDeviceIDList);
			// Enumeration and hot-plug subscription are queued to run after connecting;
			// ZSDKServerAvailability is passed as the availability handler.
			session.ConnectServer(zsdkServer, zsdkServerPort, config.UseWebsockets, new List<ClientCommand>()
			{
				commandEnumerateDevices,
				new CommandReceiveDevicesHotPlugEvent(ProcessDeviceHotPlugEvent),
			},
			   ZSDKServerAvailability
			   );

			//Wait for Results
			WaitForResponse(commandEnumerateDevices);

			//Update the Result
			Devices = PeripheralDeviceSession.GetInstance().DeviceList;
			System.Threading.Thread.Sleep(500);

			return true;
        }

        /// <summary>
        /// Sets closing first, then kills every running process named like the server executable
        /// without its extension, including ones not started here. Before any server path is set it
        /// only sets closing.
        /// </summary>
        public static RETURN_CODE killZMQ()
		{
			closing = true;

			if (zsdkServerPath == null) return RETURN_CODE.RETURN_CODE_DO_SUCCESS;

			foreach (Process proc in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(zsdkServerPath)))
				proc.Kill();
			return RETURN_CODE.RETURN_CODE_DO_SUCCESS;

		}



		/// <summary>
		/// Starts the PAE server only when enabled, the ZSDK server is local and the file exists;
		/// any running process of the same name is killed first.
		/// </summary>
		public static bool InitializePAEService()
		{
			if (!config.UsePaeServer)
			{
				return false;
			}

            if (_zsdkServerRemoteConnection)
            {
				return false;
            }

			string paeServerPath = config.PaeServerPath;
            if (paeServerPath == null) paeServerPath = "";

            if (!File.Exists(paeServerPath))
            {
                log.Error("Could not parse PAE server file: " + paeServerPath + ", please check value and restart visual studio after correction.");
                return false;
            }

            foreach (Process proc in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(paeServerPath)))
                proc.Kill();

            _paeProcess = Process.Start(paeServerPath);

			return true;
		}

		/// <summary>
		/// A connect event adds a new PeripheralDevice; a disconnect removes the matching device
		/// and its single comm, picks a new current device type and raises the disconnected
		/// callback. Both paths then call updateDeviceList. sender must be a
		/// CommandReceiveDevicesHotPlugEvent.
		/// </summary>
		public void ProcessDeviceHotPlugEvent(object sender, EventArgs e)
		{
			CommandReceiveDevicesHotPlugEvent senderObject = sender as CommandReceiveDevicesHotPlugEvent;

			if (senderObject.CurrentResponsePayload == null)
			{
				return;
			}
			ObservableCollection<PeripheralDevice> collection = PeripheralDeviceSession.GetInstance().DeviceList;

			if (senderObject.CurrentResponsePayload.IsConnected)
			{
				log.Info("Device Session: create new device " + senderObject.CurrentResponsePayload.DeviceId);
				PeripheralDevice device = new PeripheralDevice(senderObject.CurrentResponsePayload.DeviceId, senderObject.GetHandleConnector());
				device.Connected = true;
				lock (collection)
				{
					collection.Add(device);
				}
			}
			else
			{
				PeripheralDevice currentDevice;
				lock (collection)
				{
					currentDevice = collection.FirstOrDefault(s => s.ID == senderObject.CurrentResponsePayload.DeviceId);
				}

				// A disconnect for an ID not in the list is ignored apart from the refresh below.
				if (currentDevice != null)
				{
					//Found and Disconnected, need to remove this device
					log.Info("Device Session: remove disconnect device " + senderObject.CurrentResponsePayload.DeviceId);
					currentDevice.Connected = false;
					lock (collection)
					{
						collection.Remove(currentDevice);
					}

					lock (Profile.connectionDict)
					{
						//Only 1 comm pased with our disconnect so remove it
						if (Profile.connectionDict.Where(x => x.ident.Equals(currentDevice.ID)).Count() == 1)
						{
							IDTechComm currentComm = Profile.getComm(currentDevice.ID);
							if (currentComm != null)
								Profile.connectionDict.Remove(currentComm);
						}
					}

					if (Profile.connectionDict.Count == 0)
					{
						IDT_Device.setDeviceType( IDT_DEVICE_Types.IDT_DEVICE_UNKNOWN, DEVICE_INTERFACE_Types.DEVICE_INTERFACE_USB, "");
					}
					else
					{
						IDT_Device.setDeviceType( Profile.connectionDict[0].getDeviceType(), DEVICE_INTERFACE_Types.DEVICE_INTERFACE_USB, Profile.connectionDict[0].ident);
					}

					IDT_Device.sendCallbackDisconnected(IDT_DEVICE_Types.IDT_DEVICE_zmq, "", currentDevice.ID);
				}
			}
			Devices = PeripheralDeviceSession.GetInstance().DeviceList;
			// The removed device is no longer in the list, so only connected devices without a
			// comm are registered here.
			updateDeviceList();
		}

        #endregion
    }
}
