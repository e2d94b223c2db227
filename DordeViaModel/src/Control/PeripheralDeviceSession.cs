/*
 * Keeps one shared, observable list of reader device objects and updates it from two event-handler
 * methods. ProcessDeviceIDList adds every enumerated ID not yet listed. ProcessDeviceHotPlugEvent
 * adds a device on connect and removes it on disconnect, then warns about IDs that differ between
 * the list and the payload's current device list. Each handler casts its sender to one specific
 * command type, so each must be attached only to that command's event. The existence checks run
 * inside the lock on the list, together with the Add and Remove calls that follow them.
 */
using MilaRexZSDKLibrary.Control;
using DordeVia.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DordeVia.Model.Client;
using System.Linq;

namespace DordeVia.Control
{
    public class PeripheralDeviceSession
    {
        /// <summary>
        /// Taken from the client session singleton when GetInstance first builds this object, since
        /// field initialisers run as part of the constructor.
        /// </summary>
        private NLog.Logger _logger = ZSDKClientSession.GetInstance().GetLogger();

        private static PeripheralDeviceSession _instance;

        private ObservableCollection<PeripheralDevice> _deviceList = new ObservableCollection<PeripheralDevice>();

        public PeripheralDevice GetDeviceByID(string deviceID)
        {
            // If no device matches, First throws InvalidOperationException rather than returning
            // null.
            lock (DeviceList)
            {
                return DeviceList.First(s => s.ID == deviceID);
            }
        }

        /// <summary>
        /// Returns the live collection, not a copy, so callers see every Add and Remove the
        /// handlers make and can subscribe to its change notifications.
        /// </summary>
        public ObservableCollection<PeripheralDevice> DeviceList { get {return _deviceList;}}

        public static PeripheralDeviceSession GetInstance()
        {
            if (_instance == null)
            {
                _instance = new PeripheralDeviceSession();
            }
            return _instance;
        }

        private PeripheralDeviceSession() { }

        /// <summary>
        /// Process Device ID List
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ProcessDeviceIDList(object sender, EventArgs e)
        {
            // Create device if it doesn't exist
            var senderObject = sender as CommandEnumerateDevices;
            // IDs already listed are skipped, so repeated enumerations add no duplicates, and
            // listed devices missing from the payload are left in place.
            foreach (var id in senderObject.CurrentResponsePayload.Devices)
            {
                lock (DeviceList)
                {
                    if (!DeviceList.Any(s => s.ID == id))
                    {
                        _logger.Info("Device Session: create new device " + id);
                        var device = new PeripheralDevice(id, senderObject.GetHandleConnector());
                        // Set before Add, so anything notified of the collection change already sees
                        // the device as connected.
                        device.Connected = true;
                        DeviceList.Add(device);
                    }
                }
            }
        }

        /// <summary>
        /// Process DeviceHotPlugEvent
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ProcessDeviceHotPlugEvent(object sender, EventArgs e)
        {
            var senderObject = sender as CommandReceiveDevicesHotPlugEvent;

            // With no payload the method returns before the comparison warnings as well.
            if (senderObject.CurrentResponsePayload == null)
            {
                return;
            }

            lock (DeviceList)
            {
                // A connect for an ID that is already listed only logs a warning and leaves the
                // existing device untouched.
                if (senderObject.CurrentResponsePayload.IsConnected && DeviceList.Any(s => s.ID == senderObject.CurrentResponsePayload.DeviceId))
                {
                    _logger.Warn("Device Session: Received duplicate device: " + senderObject.CurrentResponsePayload.DeviceId);
                }
                else
                {
                    if (senderObject.CurrentResponsePayload.IsConnected)
                    {
                        _logger.Info("Device Session: create new device " + senderObject.CurrentResponsePayload.DeviceId);
                        var device = new PeripheralDevice(senderObject.CurrentResponsePayload.DeviceId, senderObject.GetHandleConnector());
                        device.Connected = true;
                        DeviceList.Add(device);
                    }
                    else
                    {
                        // A disconnect for an unknown ID finds nothing and is ignored without a log
                        // entry.
                        var device = DeviceList.FirstOrDefault(s => s.ID == senderObject.CurrentResponsePayload.DeviceId);

                        if (device != null)
                        {
                            _logger.Info("Device Session: remove disconnect device " + senderObject.CurrentResponsePayload.DeviceId);
                            // Cleared before removal, so code still holding this object sees it as
                            // disconnected.
                            device.Connected = false;
                            DeviceList.Remove(device);
                        }
                    }
                }

                // Taken after this event's add or remove, so the comparison reflects it.
                var peripheralDeviceSessionList = DeviceList.Select(s => s.ID).ToList();

                // Except is a distinct set difference. With listed IDs A and B and a payload list of B
                // and C, A is reported here and C in the next loop, and a duplicated ID is reported
                // once.
                foreach (var deviceID in peripheralDeviceSessionList.Except(senderObject.CurrentResponsePayload.CurrentDeviceList))
                {
                    _logger.Warn("Device Session: " + deviceID + " is not exist in ZSDKServer");
                }

                foreach (var deviceID in senderObject.CurrentResponsePayload.CurrentDeviceList.Except(peripheralDeviceSessionList))
                {
                    _logger.Warn("Device Session: " + deviceID + " is not exist in Peripheral Session");
                }
            }
        }

        /// <summary>
        /// Do nothing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void PrePollingAction(object sender, EventArgs e)
        {
        }
    }
}
