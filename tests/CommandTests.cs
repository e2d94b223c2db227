/*
 * Checks the client command classes against the terminal service that the shared ServiceFixture
 * runs for the xUnit "service" collection, and checks what some commands build before they are
 * sent. Most tests send either a constructed command or a command type with arguments for a reader
 * taken from the fixture through ServiceFixture.Send, then assert on the response status or
 * payload. Several steps change state kept by the service: RS232 connection, self-check time, CA
 * keys, transaction flags and PAE registration. Later sends in the same test depend on those
 * earlier changes. Two tests only inspect AttachedContent and never reach the service, and one
 * captures an NLog trace line in memory.
 */
using DordeVia.Control;
using DordeVia.Model;
using DordeVia.Model.Client;
using DordeVia.Model.Client.DeviceInfo;
using DordeVia.Model.Client.EMV;
using DordeVia.Model.Client.PAE;
using DordeVia.Model.Client.Transactions;
using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json.Linq;
using NLog;
using NLog.Targets;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Xunit;

namespace Tests
{
    [Collection("service")]
    public class CommandTests
    {
        private readonly ServiceFixture _service;

        public CommandTests(ServiceFixture service)
        {
            _service = service;
        }

        [Fact]
        public void ServiceInformationAndRS232Readers()
        {
            Assert.Equal("Terminal service stand-in", ServiceFixture.Send(new CommandServerInformation()).CurrentResponsePayload.ServerName);

            // Single() requires the service to list exactly one RS232 port, and the null
            // ZSDKDeviceId shows that no reader is bound to it before the connect below.
            var port = ServiceFixture.Send(new CommandServerEnumerateRS232Interfaces()).CurrentResponsePayload.RS232Devices.Single();
            Assert.Equal("/dev/ttyS0", port.DevicePath);
            Assert.Null(port.ZSDKDeviceId);

            // After a successful connect, a fresh enumeration is needed to see the port bound to
            // "RS232-1". The controller's device list gains that ID only after the response, so it
            // is polled with WaitFor.
            var connect = ServiceFixture.Send(new CommandServerConnectRS232Device(port, new ConnectRS232Device { DevicePath = port.DevicePath }));
            Assert.Equal(ResponseStatus.Success, connect.CurrentResponse.Status);
            port = ServiceFixture.Send(new CommandServerEnumerateRS232Interfaces()).CurrentResponsePayload.RS232Devices.Single();
            Assert.Equal("RS232-1", port.ZSDKDeviceId);
            ServiceFixture.WaitFor(() => VeltaZo_HasDevice("RS232-1"));

            Assert.Equal(ResponseStatus.Success, ServiceFixture.Send(new CommandServerDisconnectRS232Device(port)).CurrentResponse.Status);
            ServiceFixture.WaitFor(() => !VeltaZo_HasDevice("RS232-1"));
            // A second disconnect on the same port reports NoDeviceConnected rather than Success,
            // because nothing is attached any more.
            Assert.Equal(ResponseStatus.NoDeviceConnected, ServiceFixture.Send(new CommandServerDisconnectRS232Device(port)).CurrentResponse.Status);
        }

        /// <summary>
        /// Looks the ID up in the controller's live device list; callers poll it through WaitFor
        /// because the list may lag the command's response.
        /// </summary>
        private static bool VeltaZo_HasDevice(string id)
        {
            return TorvoVio.VeltaZo.Devices.Any(d => d.ID == id);
        }

        [Fact]
        public void ReaderUpkeepCommands()
        {
            var reader = _service.Reader("READER-2");
            Assert.Equal(ResponseStatus.Success, ServiceFixture.Send<CommandMiscReboot>(reader).CurrentResponse.Status);
            // The self-check time set to 04:15 must read back unchanged. The Get reply is read
            // through CurrentResponse.Payload and cast, not through a typed payload.
            Assert.Equal(ResponseStatus.Success, ServiceFixture.Send<CommandSet24HRSelfCheckTime>(reader, (byte)4, (byte)15).CurrentResponse.Status);
            var selfCheck = (ServerResponseDataSelfCheckTime)ServiceFixture.Send<CommandGet24HRSelfCheckTime>(reader).CurrentResponse.Payload;
            Assert.Equal(new byte[] { 4, 15 }, new[] { selfCheck.Hours, selfCheck.Minutes });
            // These strings are compared exactly, so they must match what the service holds for
            // READER-2.
            Assert.Equal("00:1B:4F:0A:12:35", ServiceFixture.Send<CommandGetEthernetMacAddress>(reader).CurrentResponsePayload.MacAddress);
            Assert.Equal("L2 kernel 4.4.0, checksum 8A6E3C1F", ServiceFixture.Send<CommandGetContactEMVL2KernelVersionDetail>(reader).CurrentResponse.Payload.ToString());
            Assert.Equal("Secure task started", ServiceFixture.Send<CommandUmfgSecureTaskControl>(reader, true).CurrentResponsePayload.ToString());
            Assert.Equal(ResponseStatus.Success, ServiceFixture.Send<CommandPkiRKI>(reader).CurrentResponse.Status);

            var capk = new byte[] { 0xA0, 0, 0, 0, 0x03, 0x99 };
            var reader1 = _service.Reader("READER-1");
            // Removal is not idempotent: the first call deletes the key and succeeds, and the same
            // key a second time reports Failure.
            Assert.Equal(ResponseStatus.Success, ServiceFixture.Send<CommandContactRemoveCAPublicKey>(reader1, capk).CurrentResponse.Status);
            Assert.Equal(ResponseStatus.Failure, ServiceFixture.Send<CommandContactRemoveCAPublicKey>(reader1, capk).CurrentResponse.Status);

            // The data of all response frames is joined before the comparison, so the check holds
            // however the reply is split into frames.
            var frames = ServiceFixture.Send<CommandMiscSendDataCommandNEO>(reader, MiscCommand.UMFGStartSecureTask).CurrentResponsePayload.ResponseFrames;
            Assert.Equal(new[] { 0x90, 0x07, 0x00 }, frames.SelectMany(f => f.Data));
        }

        [Fact]
        public void MiscCommandTableGivesCopiesWithTheirTimeout()
        {
            // No command is sent here; the test reads the MiscSendCommandData the constructor
            // attached. With null data the table's data and its own 3000 ms timeout are used, and
            // the 100 passed in is ignored.
            var stored = (MiscSendCommandData)new CommandMiscSendDataCommandNEO(() => "R", MiscCommand.UMFGStopSecureTask, null, 100).AttachedContent["Data"];
            Assert.Equal(new[] { 0x90, 0x07 }, new[] { stored.Cmd, stored.SubCmd });
            Assert.Equal(new[] { 0x01 }, stored.Data);
            Assert.Equal(3000UL, stored.TimeOutMilliSeconds);

            // When data is given, both it and the 100 ms timeout are used. The table entry still
            // reads 01 afterwards, so the command changed a copy and not the shared entry.
            var given = (MiscSendCommandData)new CommandMiscSendDataCommandNEO(() => "R", MiscCommand.UMFGStopSecureTask, new[] { 0x05 }, 100).AttachedContent["Data"];
            Assert.Equal(new[] { 0x05 }, given.Data);
            Assert.Equal(100UL, given.TimeOutMilliSeconds);
            Assert.Equal(new[] { 0x01 }, MiscSendCommandData.GetCommandData(MiscCommand.UMFGStopSecureTask).Data);

            // An entry without data gives an empty array, not null.
            Assert.Empty(MiscSendCommandData.GetCommandData(MiscCommand.SMFGMasterResetIDG).Data);
        }

        [Fact]
        public void TransactionFlowCommands()
        {
            var reader = _service.Reader("READER-1");
            // Each setter is checked by reading the flag back with its getter.
            Assert.Equal(ResponseStatus.Success, ServiceFixture.Send<CommandSetAutoAuthenticate>(reader, false).CurrentResponse.Status);
            Assert.False(ServiceFixture.Send<CommandGetAutoAuthenticate>(reader).CurrentResponsePayload.Value);
            Assert.Equal(ResponseStatus.Success, ServiceFixture.Send<CommandSetAutoComplete>(reader, true).CurrentResponse.Status);
            Assert.True(ServiceFixture.Send<CommandGetAutoComplete>(reader).CurrentResponsePayload.Value);
            Assert.Equal(ResponseStatus.Success, ServiceFixture.Send<CommandSetAllowFallback>(reader, true).CurrentResponse.Status);
            // Called on the reader directly rather than through ServiceFixture.Send, so the
            // ZSDKNoimplementationException thrown by SendCommand reaches Assert.Throws.
            Assert.Throws<ZSDKNoimplementationException>(() => reader.SendCommand<CommandGetAllowFallback>());

            var start = ServiceFixture.Send<CommandStartTransaction>(reader, new StartTransactionRequestData(2.5, 0, 0, 10, false)).CurrentResponsePayload;
            Assert.Equal(TransactionResponseType.Success, start.RespType);
            // Tag 9F02 holds the amount as 12 digits in minor units: 2.5 becomes 250, padded to
            // "000000000250".
            Assert.Equal("000000000250", IDTechSDK.Common.processTLVUnencrypted(start.CardData.ToArray(), false)["9F02"]);
            Assert.NotNull(ServiceFixture.Send<CommandStartEMVTransaction>(reader, new TransactionEMVDataRequest(1, 0, 0, 10, false)).CurrentResponsePayload.CardData);
            Assert.NotNull(ServiceFixture.Send<CommandStartTransactionMSR>(reader, 10).CurrentResponsePayload.CardData);

            // Authentication has to come first and answer OnlineAuthRequired. The two bytes passed
            // to Complete then come back under tag 8A as "3030".
            Assert.Equal(TransactionResponseType.OnlineAuthRequired, ServiceFixture.Send<CommandAuthenticateTransaction>(reader).CurrentResponsePayload.RespType);
            var complete = ServiceFixture.Send<CommandCompleteTransaction>(reader, true, new byte[] { 0x30, 0x30 }).CurrentResponsePayload;
            Assert.Equal("3030", IDTechSDK.Common.processTLVUnencrypted(complete.CardData.ToArray(), false)["8A"]);
            var result = ServiceFixture.Send<CommandRetrieveTransactionResult>(reader, new byte[] { 0x5A, 0x8A });
            // The result is TLV for the requested tags in order: 5A with length 08 and eight
            // bytes, then 8A with length 02 and the 3030 set by Complete.
            Assert.Equal("5A0847617390010100108A023030", result.CurrentResponse.Payload.ToString());
        }

        [Fact]
        public void PaeServiceCalls()
        {
            Assert.Equal(new[] { "READER-1", "READER-2" }, ServiceFixture.Send(new CommandEnumeratePAEDevices()).CurrentResponsePayload.Devices.OrderBy(d => d));

            // "other" is never registered, so the service answers 401 without authorizing.
            var unregistered = ServiceFixture.Send(new CommandPAEProcessTransaction("READER-1", "other", 0, "user", "T0", null, 100, false, "Credit")).CurrentResponsePayload;
            Assert.Equal(401, unregistered.HTTPResponseCode);

            Assert.True(ServiceFixture.Send(new CommandRegisterPAEClientApplication("shop", "1.0", "READER-1")).CurrentResponsePayload.Registered);
            var approved = ServiceFixture.Send(new CommandPAEProcessTransaction("READER-1", "shop", 0, "user", "T1", null, 1000, false, "Credit")).CurrentResponsePayload;
            Assert.Equal(new[] { "true", "T1", "1000" }, new[] { approved.PaymentResponse.Authorized, approved.PaymentResponse.TransactionId, approved.PaymentResponse.AmountAuthorized });
            // The same registered app gets 1000 approved and 50001 declined, so the test depends
            // on the service's approval limit falling between those amounts.
            var declined = ServiceFixture.Send(new CommandPAEProcessTransaction("READER-1", "shop", 0, "user", "T2", null, 50001, false, "Credit")).CurrentResponsePayload;
            Assert.Equal("false", declined.PaymentResponse.Authorized);
        }

        [Fact]
        public void PaeCommandsLeaveOutOptionalFields()
        {
            // A JToken indexer gives C# null only for a key that is absent. A key written with a
            // JSON null would give a null-typed JValue instead, so these asserts prove that the
            // null argument and the unset optional amounts are left out of the payload.
            var data = (JObject)new CommandPAEProcessTransaction("R", "shop", 1, "user", "T1", null, 100, true, "Debit", amountTip: 5).AttachedContent["Data"];
            Assert.Equal("ProcessTransaction", (string)data["ServiceName"]);
            var transaction = JObject.Parse((string)data["Payload"])["TransactionData"];
            Assert.Equal(100, (int)transaction["amount"]);
            Assert.Equal(5, (int)transaction["amountTip"]);
            Assert.Null(transaction["externaltransactionid"]);
            Assert.Null(transaction["amountOther"]);
            Assert.Null(transaction["CVV2"]);

            // Registration is addressed to "PAEService", while processing uses
            // "ProcessTransaction".
            data = (JObject)new CommandRegisterPAEClientApplication("shop", "1.0", "R").AttachedContent["Data"];
            Assert.Equal("PAEService", (string)data["ServiceName"]);
        }

        /// <summary>
        /// NoInlining keeps this frame on the stack so LogMethodCall can find it. The expected
        /// message pairs the values 5 and x with Traced's parameter names count and name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Traced(int count, string name)
        {
            TraceUtilities.LogMethodCall(count, name);
        }

        [Fact]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LogMethodCallWritesTheCall()
        {
            var target = new MemoryTarget { Layout = "${message}" };
            // LoadConfiguration replaces the process-wide NLog configuration. Only the "Trace"
            // logger is routed to the memory target, and its message-only layout lets Single()
            // compare the whole line.
            LogManager.Setup().LoadConfiguration(c => c.ForLogger("Trace").WriteTo(target));
            Traced(5, "x");
            Assert.Equal("Traced(count=5, name=x) called by CommandTests.LogMethodCallWritesTheCall()", target.Logs.Single());
        }
    }
}
