/*
 * Exercises the shared device, configuration, contactless and EMV controllers against the READER-1
 * and READER-2 devices from the shared ServiceFixture, checking return codes and the values that
 * come back. Most tests call one reader and compare against fixed expected values. The transaction
 * tests go through TransactionTags, which starts a transaction, waits for the callback and parses
 * the returned bytes into a tag dictionary. The cancel test relies on a READER-2 transaction still
 * waiting when it is cancelled.
 */
using IDTechSDK;
using System;
using System.Collections.Generic;
using System.Linq;
using TorvoVio;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Joins the xUnit collection that shares one ServiceFixture, so these tests use the same
    /// service and controller and do not run in parallel with other classes in that collection.
    /// </summary>
    [Collection("service")]
    public class ReaderTests
    {
        private readonly ServiceFixture _service;

        public ReaderTests(ServiceFixture service)
        {
            _service = service;
        }

        /// <summary>
        /// Every device call goes through this one shared controller; the reader is chosen by the
        /// PeripheralDevice and name arguments.
        /// </summary>
        private static IDTech_device_zmq Device => IDTech_device_zmq.SharedController;

        /// <summary>
        /// Runs a transaction on READER-1, which presents a card, and gives the request tags that
        /// came back with the card data.
        /// </summary>
        private Dictionary<string, string> TransactionTags(double amount, double amtOther, int exponent, int type, byte[] tags, int dfef37, bool allowFallback = false)
        {
            // Stays null until the callback fires; WaitFor below polls it, and the callback keeps
            // only the latest data.
            byte[] received = null;
            CallBackIP callback = (comm, command, status, data) => received = data;
            // Fallback is switched on in the READER-1 profile only for the start call and put back
            // to false once it returns, so other tests see it off.
            Profile.getComm("READER-1")._allowFallback = allowFallback;
            var rc = Device.device_startTransaction(amount, amtOther, exponent, type, 10, tags, null, false, 0, callback, "READER-1", dfef37, _service.Reader("READER-1"));
            Profile.getComm("READER-1")._allowFallback = false;
            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_SUCCESS, rc);
            ServiceFixture.WaitFor(() => received != null);
            // The first byte of the callback data is skipped before the rest is parsed as
            // unencrypted TLV into hex tag names mapped to hex values.
            return Common.processTLVUnencrypted(received.Skip(1).ToArray(), false);
        }

        [Fact]
        public void TransactionCardDataReachesTheCallback()
        {
            var tags = TransactionTags(12.5, 0, 2, 0, null, 0);
            Assert.Equal("4761739001010010", tags["5A"]);
            // 12.5 with exponent 2 becomes 1250 minor units, zero-padded to twelve digits.
            Assert.Equal("000000001250", tags["9F02"]);
        }

        [Fact]
        public void TransactionTagsFollowTheRules()
        {
            // Transaction type 0x20 shows up as 9C "20", the other amount 1.25 becomes 125 in
            // 9F03, and a DFEF37 argument of 0 yields 07.
            var tags = TransactionTags(12.5, 1.25, 2, 0x20, null, 0);
            Assert.Equal("000000000125", tags["9F03"]);
            Assert.Equal("20", tags["9C"]);
            Assert.Equal("07", tags["DFEF37"]);
            Assert.Equal("000060", tags["DFEF3C"]);

            // With exponent 3, 7 becomes 7000; a zero other amount leaves 9F03 out, DFEF37 keeps
            // the 3 passed in, and allowing fallback makes DFEF3C start with 01.
            tags = TransactionTags(7, 0, 3, 0, null, 3, true);
            Assert.Equal("000000007000", tags["9F02"]);
            Assert.False(tags.ContainsKey("9F03"));
            Assert.Equal("03", tags["DFEF37"]);
            Assert.Equal("010060", tags["DFEF3C"]);

            // A zero amount leaves 9F02 out, and a DFEF37 value in the caller's tags wins over the
            // argument 8; DFEF3C stays 000060 here even though fallback is allowed.
            tags = TransactionTags(0, 0, 2, 0, Common.encodeTags(new Dictionary<string, string> { ["DFEF37"] = "02" }), 8, true);
            Assert.False(tags.ContainsKey("9F02"));
            Assert.Equal("02", tags["DFEF37"]);
            Assert.Equal("000060", tags["DFEF3C"]);

            // Tags passed by the caller win over computed ones: 9F02 stays 000000000001 and is not
            // recomputed from 5, DFEF3C keeps 010033, and an argument of 9, like 0, ends up as
            // DFEF37 07.
            tags = TransactionTags(5, 0, 2, 0, Common.encodeTags(new Dictionary<string, string> { ["9F02"] = "000000000001", ["DFEF3C"] = "010033" }), 9);
            Assert.Equal("000000000001", tags["9F02"]);
            Assert.Equal("07", tags["DFEF37"]);
            Assert.Equal("010033", tags["DFEF3C"]);
        }

        [Fact]
        public void TransactionArgumentsAreChecked()
        {
            var reader = _service.Reader("READER-1");
            // The first three calls each break one range: a negative amount, an other amount of
            // ten billion, and 256 in the argument that is 10 elsewhere; each gives
            // INVALID_LENGTH.
            Assert.Equal(RETURN_CODE.RETURN_CODE_INVALID_LENGTH, Device.device_startTransaction(-1, 0, 2, 0, 10, null, null, false, 0, null, "READER-1", 0, reader));
            Assert.Equal(RETURN_CODE.RETURN_CODE_INVALID_LENGTH, Device.device_startTransaction(1, 10000000000, 2, 0, 10, null, null, false, 0, null, "READER-1", 0, reader));
            Assert.Equal(RETURN_CODE.RETURN_CODE_INVALID_LENGTH, Device.device_startTransaction(1, 0, 2, 0, 256, null, null, false, 0, null, "READER-1", 0, reader));
            // An unknown reader name gives CONFIG_ERROR even though READER-1's device object is
            // passed, so the name is checked on its own.
            Assert.Equal(RETURN_CODE.RETURN_CODE_CONFIG_ERROR, Device.device_startTransaction(1, 0, 2, 0, 10, null, null, false, 0, null, "NO-SUCH-READER", 0, reader));
        }

        [Fact]
        public void CancelEndsAWaitingTransaction()
        {
            byte status = 0;
            // A status of 0 means the callback has not run yet, so WaitFor ends only once a
            // nonzero status arrives.
            CallBackIP callback = (comm, command, s, data) => status = s;
            var reader = _service.Reader("READER-2");
            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_SUCCESS, Device.device_startTransaction(1, 0, 2, 0, 30, null, null, false, 0, callback, "READER-2", 0, reader));
            // The pause gives the transaction time to start on READER-2 before it is cancelled.
            System.Threading.Thread.Sleep(500);
            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_SUCCESS, Device.device_cancelTransaction(reader));
            ServiceFixture.WaitFor(() => status != 0);
            Assert.Equal((byte)TIMEOUTCODE.TAG_CARD_REMOVED, status);
        }

        [Fact]
        public void UserInterfaceTakesFourBytesAndPingAnswers()
        {
            var reader = _service.Reader("READER-1");
            // Exactly four bytes are accepted; three bytes or null give INVALID_DATA.
            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_SUCCESS, Device.device_controlUserInterface(new byte[] { 1, 2, 3, 4 }, reader));
            Assert.Equal(RETURN_CODE.RETURN_CODE_INVALID_DATA, Device.device_controlUserInterface(new byte[] { 1, 2, 3 }, reader));
            Assert.Equal(RETURN_CODE.RETURN_CODE_INVALID_DATA, Device.device_controlUserInterface(null, reader));
            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_SUCCESS, Device.device_pingDevice(reader));
        }

        [Fact]
        public void VersionsComeFromTheReader()
        {
            var reader = _service.Reader("READER-1");
            string version = null, bootloader = null, rt1050 = null, modules = null, hardware = null, serial = null;
            short vid = 0, pid = 0;
            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_SUCCESS, Device.device_getFirmwareVersion(ref version, reader));
            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_SUCCESS, Device.device_getBootloaderVersion(ref bootloader, reader));
            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_SUCCESS, Device.device_getRT1050FirmwareVersion(ref rt1050, reader));
            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_SUCCESS, Device.device_getModuleVer(ref modules, reader));
            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_SUCCESS, Device.device_getHardwareInfor(ref hardware, reader));
            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_SUCCESS, Device.getVID(ref vid, reader));
            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_SUCCESS, Device.getPID(ref pid, reader));
            // The serial number is read through the configuration controller from READER-2 and is
            // the same serial the local-start test expects in READER-2's connected line.
            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_SUCCESS, IDTech_config_zmq.SharedController.config_getSerialNumber(ref serial, _service.Reader("READER-2")));
            Assert.Equal(new[] { "VP5300 FW v1.01.090", "VP5300 BL v1.00.013", "RT1050 FW v1.00.031", "RT1050 FW v1.00.031, VP5300 FW v1.01.090, Key File v2", "HW ver 3.1, Model VP5300", "5300A11002" },
                new[] { version, bootloader, rt1050, modules, hardware, serial });
            Assert.Equal(0x0ACD, vid);
            Assert.Equal(0x4530, pid);
        }

        [Fact]
        public void ClockComesFromTheReader()
        {
            var reader = _service.Reader("READER-1");
            var time = DateTime.MinValue;
            byte hour = 0, minutes = 0;
            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_SUCCESS, Device.device_getDeviceTime(ref time, reader));
            // The reader clock must be within one minute of local time on either side.
            Assert.InRange(time, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_SUCCESS, Device.device_getSelfCheckTime(ref hour, ref minutes, reader));
            Assert.Equal(new byte[] { 3, 30 }, new[] { hour, minutes });
        }

        [Fact]
        public void PassThroughJoinsTheResponseFrames()
        {
            var data = Enumerable.Range(1, 20).Select(i => (byte)i).ToArray();
            byte[] response = null;
            // The bytes 1 to 20 are sent with command F0 01, and the reply must come back as one
            // 22-byte array: the two command bytes followed by the same data.
            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_SUCCESS, Device.device_sendVivoCommandP2(0xF0, 0x01, data, ref response, _service.Reader("READER-1")));
            Assert.Equal(new byte[] { 0xF0, 0x01 }.Concat(data), response);
            // With no data, the reply is only the two command bytes.
            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_SUCCESS, Device.device_sendVivoCommandP2_ext(0x29, 0x00, null, ref response, 500, false, _service.Reader("READER-1")));
            Assert.Equal(new byte[] { 0x29, 0x00 }, response);
        }

        [Fact]
        public void ContactlessConfigurationAndBalance()
        {
            var ctls = IDTech_ctls_zmq.SharedController;
            var reader = _service.Reader("READER-1");
            // A five-byte group is accepted; an empty or null group gives INVALID_LENGTH.
            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_SUCCESS, ctls.ctls_setConfigurationGroup(new byte[] { 0x9F, 0x1A, 0x02, 0x08, 0x40 }, reader));
            Assert.Equal(RETURN_CODE.RETURN_CODE_INVALID_LENGTH, ctls.ctls_setConfigurationGroup(new byte[0], reader));
            Assert.Equal(RETURN_CODE.RETURN_CODE_INVALID_LENGTH, ctls.ctls_setConfigurationGroup(null, reader));

            var authCode = new byte[] { 0x30, 0x30, 0x30, 0x30, 0x30, 0x30 };
            var date = new byte[] { 0x26, 0x12, 0x25 };
            var time = new byte[] { 0x10, 0x10, 0x10 };
            // The authorization code must be six bytes and the date and time three bytes each;
            // each call after this one changes the length of exactly one of them.
            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_SUCCESS, ctls.ctls_updateBalance(0, authCode, date, time, reader));
            Assert.Equal(RETURN_CODE.RETURN_CODE_INVALID_LENGTH, ctls.ctls_updateBalance(0, new byte[5], date, time, reader));
            Assert.Equal(RETURN_CODE.RETURN_CODE_INVALID_LENGTH, ctls.ctls_updateBalance(0, authCode, new byte[4], time, reader));
            Assert.Equal(RETURN_CODE.RETURN_CODE_INVALID_LENGTH, ctls.ctls_updateBalance(0, authCode, date, new byte[2], reader));
        }

        [Fact]
        public void EmvKernelValuesComeFromTheReader()
        {
            var emv = IDTech_emv_zmq.SharedController;
            string version = null, kernelCheck = null, configCheck = null;
            // All three EMV values are read from READER-2.
            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_SUCCESS, emv.emv_getEMVKernelVersion(ref version, _service.Reader("READER-2")));
            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_SUCCESS, emv.emv_getEMVKernelCheckValue(ref kernelCheck, _service.Reader("READER-2")));
            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_SUCCESS, emv.emv_getEMVConfigurationCheckValue(ref configCheck, _service.Reader("READER-2")));
            Assert.Equal(new[] { "EMV Common L2 V4.00", "8A6E3C1F", "11C0FFEE" }, new[] { version, kernelCheck, configCheck });
        }
    }
}
