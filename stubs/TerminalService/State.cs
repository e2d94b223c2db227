/*
 * Stand-in for the terminal service (not the real one): the simulated readers and serial ports,
 * read from a JSON file.
 */
using System.Collections.Generic;

namespace TerminalService
{
    public class ServiceState
    {
        public long PaeApprovalLimit { get; set; }
        public List<SerialPort> SerialPorts { get; set; } = new List<SerialPort>();
        public List<Reader> Readers { get; set; } = new List<Reader>();
    }

    public class SerialPort
    {
        public string DevicePath { get; set; }
        public string Description { get; set; }
        public string HardwareId { get; set; }
        /// <summary>The reader that answers on this port once it is connected.</summary>
        public string ReaderId { get; set; }
    }

    public class Reader
    {
        public string Id { get; set; }
        public string SerialNumber { get; set; }
        public string FirmwareVersion { get; set; } = "";
        public string BootloaderVersion { get; set; } = "";
        public string RT1050FirmwareVersion { get; set; } = "";
        public string ModuleVersions { get; set; } = "";
        public string HardwareInfo { get; set; } = "";
        public string VID { get; set; } = "0000";
        public string PID { get; set; } = "0000";
        public string MacAddress { get; set; } = "";
        public string KernelVersion { get; set; } = "";
        public string KernelCheckValue { get; set; } = "";
        public string ConfigurationCheckValue { get; set; } = "";
        public string ContactEMVL2KernelDetail { get; set; } = "";
        public byte SelfCheckHours { get; set; }
        public byte SelfCheckMinutes { get; set; }
        public bool AutoAuthenticate { get; set; }
        public bool AutoComplete { get; set; }
        public bool AllowFallback { get; set; }
        public bool SecureTaskEnabled { get; set; }
        public List<string> CAPublicKeys { get; set; } = new List<string>();
        public Dictionary<string, string> Configuration { get; set; } = new Dictionary<string, string>();
        /// <summary>The card presented in a transaction, as TLV hex; null when none is.</summary>
        public string Card { get; set; }
    }
}
