/*
 * Checks the controller side: VeltaZo startup and its config checks, hot-plug handling in
 * PeripheralDeviceSession and Profile, reconnection after the service is lost, GUI frame encoding,
 * status-to-return-code mapping and command timeouts. Tests drive the shared fixture's service
 * through commands, by writing plug and unplug lines to its standard input, and by calling
 * controller callbacks directly. They observe the results through the fixture's Connected,
 * Disconnected, Messages and Frames lists. Those lists keep entries from earlier tests, so tests
 * take a count before acting and wait for it to grow. The lists are read under their own lock.
 */
using DordeVia.Control;
using DordeVia.Model.Client;
using DordeVia.Model.Client.Transactions;
using IDTechSDK;
using MilaRexZSDKLibrary.Control;
using MilaRexZSDKLibrary.Model.Server;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TorvoVio;
using Xunit;

namespace Tests
{
    [Collection("service")]
    public class ControllerTests
    {
        private readonly ServiceFixture _service;

        public ControllerTests(ServiceFixture service)
        {
            _service = service;
        }

        /// <summary>
        /// Counts under the list's lock so it can be read while entries are being added. Comparing
        /// with a count taken before an action shows a new event even when earlier tests left
        /// matching entries.
        /// </summary>
        private static int Count(List<string> list, string item)
        {
            lock (list)
                return list.Count(i => i == item);
        }

        [Fact]
        public void StartRegistersEachReaderAndRaisesConnected()
        {
            Assert.Equal(new[] { "READER-1", "READER-2" }, VeltaZo.Devices.Select(d => d.ID).OrderBy(i => i));
            Assert.NotNull(Profile.getComm("READER-1"));
            // Connected entries are the reader ID and its serial number joined by a space, as
            // matched here.
            ServiceFixture.WaitFor(() => _service.Connected.Contains("READER-1 5300A11001"));
        }

        [Fact]
        public void StartNeedsConfigEnabledAndServer()
        {
            var file = Path.GetTempFileName();
            // Each config must leave IDT_Device.isZSDK false after construction: a config file
            // that does not exist (the ".missing" path), EnableZMQ turned off, and a server path
            // that cannot be reached.
            var configs = new[]
            {
                null,
                "{ \"EnableZMQ\": false, \"UseZmqServer\": true, \"ZmqServerPath\": \"localhost:1\" }",
                "{ \"EnableZMQ\": true, \"UseZmqServer\": true, \"ZmqServerPath\": \"no such/server\" }",
            };
            var good = ZmqConfig.ConfigPath;
            try
            {
                foreach (var json in configs)
                {
                    ZmqConfig.ConfigPath = json == null ? file + ".missing" : file;
                    if (json != null)
                        File.WriteAllText(file, json);
                    // The flag is reset before each construction, so the assert sees only what
                    // that construction did.
                    IDT_Device.isZSDK = false;
                    new VeltaZo();
                    Assert.False(IDT_Device.isZSDK);
                }
            }
            finally
            {
                IDT_Device.isZSDK = true;
                ZmqConfig.ConfigPath = good;
                // Restores the good config into VeltaZo's private static "config" field, which the
                // bad constructions may have replaced, so later tests see it. Renaming that field
                // breaks this reflection call.
                typeof(VeltaZo).GetField("config", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, ZmqConfig.GetConfig());
            }
        }

        [Fact]
        public void HotPlugUpdatesTheListsAndRaisesCallbacks()
        {
            int disconnected = Count(_service.Disconnected, "READER-2");
            int connected = Count(_service.Connected, "READER-2 5300A11002");

            _service.Service.StandardInput.WriteLine("unplug READER-2");
            ServiceFixture.WaitFor(() => Count(_service.Disconnected, "READER-2") > disconnected);
            // After the unplug, READER-2 must be gone from the session list and from Profile, and
            // the current device must fall back to READER-1.
            Assert.DoesNotContain(PeripheralDeviceSession.GetInstance().DeviceList, d => d.ID == "READER-2");
            Assert.Null(Profile.getComm("READER-2"));
            Assert.Equal("READER-1", IDT_Device.getDeviceIdent());

            _service.Service.StandardInput.WriteLine("plug READER-2");
            ServiceFixture.WaitFor(() => Count(_service.Connected, "READER-2 5300A11002") > connected);
            Assert.Single(VeltaZo.Devices, d => d.ID == "READER-2" && d.Connected);
            // After the plug, exactly one connected READER-2 exists, and Profile's comm points at
            // that same device object, not a second one.
            Assert.Same(VeltaZo.Devices.First(d => d.ID == "READER-2"), Profile.getComm("READER-2").zmqDevice);
        }

        [Fact]
        public void EnumerationAndHotPlugAddNoDuplicates()
        {
            var session = PeripheralDeviceSession.GetInstance();
            var list = session.DeviceList;
            var before = list.ToList();
            // Re-enumerating already known readers must leave the list equal, in content and
            // order, to the snapshot taken before.
            var enumeration = ServiceFixture.Send(new CommandEnumerateDevices(session.ProcessDeviceIDList));
            Assert.Equal(before, list);

            // A hot-plug event for READER-2, as the service sends it.
            var plug = new CommandReceiveDevicesHotPlugEvent();
            ZSDKClientSession.GetInstance().Send(plug);
            ServiceFixture.Send(new CommandEnumerateDevices());
            int connected = Count(_service.Connected, "READER-2 5300A11002");
            _service.Service.StandardInput.WriteLine("unplug READER-2");
            _service.Service.StandardInput.WriteLine("plug READER-2");
            // Waits for the event command to hold a connected response and for a new Connected
            // entry, so that both handlers below have real responses to replay.
            ServiceFixture.WaitFor(() => plug.CurrentResponse != null && plug.CurrentResponsePayload.IsConnected && Count(_service.Connected, "READER-2 5300A11002") > connected);

            // While another handler has READER-2 out of the list under its lock and puts it back,
            // each handler waits for the lock before it looks for the reader.
            var reader = list.First(d => d.ID == "READER-2");
            foreach (var handler in new Action[] { () => session.ProcessDeviceIDList(enumeration, EventArgs.Empty), () => session.ProcessDeviceHotPlugEvent(plug, EventArgs.Empty) })
            {
                Task run;
                lock (list)
                {
                    list.Remove(reader);
                    run = Task.Run(handler);
                    // The pause gives the task time to start and block on the lock before the
                    // reader is put back. A handler that looked outside the lock would see the
                    // reader missing and add a second copy.
                    Thread.Sleep(300);
                    list.Add(reader);
                }
                run.Wait();
                // Assert.Same also requires that the original object was kept rather than
                // replaced.
                Assert.Same(reader, Assert.Single(list, d => d.ID == "READER-2"));
            }
        }

        [Fact]
        public void ServiceLostClosesAndReconnectsUntilKillZMQ()
        {
            int connected = Count(_service.Connected, "READER-1 5300A11001");
            int messages = _service.Messages.Count;

            // Simulates losing the service. The disconnect of READER-1 is checked without waiting,
            // so it has to be raised during this call, while reconnection happens afterwards.
            VeltaZo.SharedController.ZSDKServerAvailability(false);
            Assert.Contains("READER-1", _service.Disconnected);
            ServiceFixture.WaitFor(() => Count(_service.Connected, "READER-1 5300A11001") > connected);
            // Reconnecting must not add entries to connectionDict; it still holds one per reader.
            Assert.Equal(2, Profile.connectionDict.Count);
            ServiceFixture.WaitFor(() => _service.Messages.Skip(messages).Any(m => m.StartsWith("Connected to ZSDK server")));

            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_SUCCESS, VeltaZo.killZMQ());
            int disconnected = _service.Disconnected.Count;
            // After killZMQ, losing the service again raises no disconnect and leaves
            // connectionDict as it was.
            VeltaZo.SharedController.ZSDKServerAvailability(false);
            Assert.Equal(disconnected, _service.Disconnected.Count);
            Assert.Equal(2, Profile.connectionDict.Count);
        }

        [Fact]
        public void GuiPromptReachesTheReadersComm()
        {
            byte status = 0;
            CallBackIP callback = (comm, command, s, data) => status = s;
            int frames = _service.Frames.Count;
            // The callback stores the status byte; a nonzero value means the transaction call has
            // answered.
            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_SUCCESS, IDTech_device_zmq.SharedController.device_startTransaction(1, 0, 2, 0, 1, null, null, false, 0, callback, "READER-2", 0, _service.Reader("READER-2")));
            ServiceFixture.WaitFor(() => status != 0);
            lock (_service.Frames)
                Assert.Contains(_service.Frames.Skip(frames), f => f[0] == 97 && f[1] == 1 && Encoding.ASCII.GetString(f).Contains("PRESENT CARD"));
        }

        [Fact]
        public void GuiFrameFollowsTheLcdNotification()
        {
            var info = new GuiNotificationInfo
            {
                LcdInfo = new ContactLCDDisplayControlInfo
                {
                    DisplayMode = 1,
                    TimeoutLength = 0x0102,
                    TimeoutValue = new byte[] { 0x00, 0x1E },
                    DisplayMessageLanguageLength = 2,
                    DisplayMessageLanguage = "EN",
                    DisplayMessageControlLength = 9,
                    DisplayMessageControlInfoList = new List<DisplayMessageControlInfo>
                    {
                        new DisplayMessageControlInfo { Line = 1, LcdMessage = "HI" },
                        new DisplayMessageControlInfo { Line = 2, IsLCDCode = true, LcdCode = 0x22 },
                    },
                    BackLightTimerLength = 1,
                    BackLightTimerValue = new byte[] { 0x05 },
                }
            };
            int frames = _service.Frames.Count;
            VeltaZo.guiDelegateCallback(info, "NO-SUCH-READER");
            // An unknown reader ID produces no frame.
            Assert.Equal(frames, _service.Frames.Count);

            VeltaZo.guiDelegateCallback(info, "READER-1");
            var expected = new byte[] { 97, 1, 1, 0x02, 0x01, 0x00, 0x1E, 2, 0, (byte)'E', (byte)'N', 9, 0, 1, (byte)'H', (byte)'I', 0x1C, 0x82, 0x22, 0x1C, 1, 0, 5 };
            lock (_service.Frames)
                Assert.Equal(expected, _service.Frames.Last());
        }

        [Fact]
        public void ReturnCodeMapsEachStatus()
        {
            // A null response counts as a failure. Timeout and NoDeviceConnected also map to
            // DO_FAIL, while Busy and Disconnected have their own codes.
            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_FAIL, VeltaZo.returnCode(null));
            var expected = new Dictionary<ResponseStatus, RETURN_CODE>
            {
                [ResponseStatus.Success] = RETURN_CODE.RETURN_CODE_DO_SUCCESS,
                [ResponseStatus.NoDeviceConnected] = RETURN_CODE.RETURN_CODE_DO_FAIL,
                [ResponseStatus.DeviceBusy] = RETURN_CODE.RETURN_CODE_Busy,
                [ResponseStatus.DeviceDisconnected] = RETURN_CODE.RETURN_CODE_STATE_OFF,
                [ResponseStatus.Timeout] = RETURN_CODE.RETURN_CODE_DO_FAIL,
            };
            foreach (var pair in expected)
                Assert.Equal(pair.Value, VeltaZo.returnCode(new ServerResponse(pair.Key, null)));
        }

        [Fact]
        public void TimedOutCommandFinishesWithoutResponse()
        {
            var reader = _service.Reader("READER-2");
            // The one-second timeout is passed in the last argument.
            var command = reader.SendCommand<CommandActivateTransaction>(new object[] { new ActivateTransactionRequestData(30, new byte[0]) }, null, null, true, 1);
            var cpu = Process.GetCurrentProcess().TotalProcessorTime;
            VeltaZo.WaitForResponse(command);
            // Waiting out the one-second timeout leaves the processor free.
            Assert.True(Process.GetCurrentProcess().TotalProcessorTime - cpu < TimeSpan.FromSeconds(0.5));
            Assert.True(command.IsTimeout);
            Assert.Null(command.CurrentResponse);
            // After the timeout the command has no response, and a cancel sent afterwards on the
            // same reader still returns success.
            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_SUCCESS, IDTech_device_zmq.SharedController.device_cancelTransaction(reader));
        }
    }
}
