using IDTechSDK;
using System;
using System.Linq;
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

        [Fact]
        public void StartRegistersEachReaderAndRaisesConnected()
        {
            Assert.Equal(new[] { "READER-1", "READER-2" }, VeltaZo.Devices.Select(d => d.ID).OrderBy(i => i));
            Assert.NotNull(Profile.getComm("READER-1"));
            ServiceFixture.WaitFor(() => _service.Connected.Contains("READER-1 5300A11001"));
        }

        [Fact]
        public void VersionsComeFromTheReader()
        {
            string version = null, serial = null;
            short vid = 0;
            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_SUCCESS, IDTech_device_zmq.SharedController.device_getFirmwareVersion(ref version, _service.Reader("READER-1")));
            Assert.Equal("VP5300 FW v1.01.090", version);
            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_SUCCESS, IDTech_config_zmq.SharedController.config_getSerialNumber(ref serial, _service.Reader("READER-2")));
            Assert.Equal("5300A11002", serial);
            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_SUCCESS, IDTech_device_zmq.SharedController.getVID(ref vid, _service.Reader("READER-1")));
            Assert.Equal(0x0ACD, vid);
        }

        [Fact]
        public void TransactionCardDataReachesTheCallback()
        {
            byte[] received = null;
            CallBackIP callback = (comm, command, status, data) => received = data;
            var rc = IDTech_device_zmq.SharedController.device_startTransaction(12.5, 0, 2, 0, 10, null, null, false, 0, callback, "READER-1", 0, _service.Reader("READER-1"));
            Assert.Equal(RETURN_CODE.RETURN_CODE_DO_SUCCESS, rc);
            ServiceFixture.WaitFor(() => received != null);
            var tags = Common.processTLVUnencrypted(received.Skip(1).ToArray(), false);
            Assert.Equal("4761739001010010", tags["5A"]);
            Assert.Equal("000000001250", tags["9F02"]);
        }
    }
}
