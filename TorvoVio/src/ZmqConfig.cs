using Newtonsoft.Json;
using System;
using System.IO;

namespace TorvoVio
{
    /// <summary>
    /// The controller's settings, read from ZmqConfig.json beside the program.
    /// </summary>
    public class ZmqConfig
    {
        /// <summary>
        /// The settings file that GetConfig reads.
        /// </summary>
        public static string ConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZmqConfig.json");

        public bool EnableZMQ { get; set; }
        public bool UseZmqServer { get; set; }
        /// <summary>Host the client connects to when it starts the server program itself.</summary>
        public string ZmqServerAddress { get; set; }
        /// <summary>The server program to start, or host[:port] of a running server.</summary>
        public string ZmqServerPath { get; set; }
        public bool UseWebsockets { get; set; }
        public bool UsePaeServer { get; set; }
        public string PaeServerPath { get; set; }

        /// <summary>
        /// Null when there is no settings file.
        /// </summary>
        public static ZmqConfig GetConfig()
        {
            if (!File.Exists(ConfigPath))
            {
                return null;
            }
            return JsonConvert.DeserializeObject<ZmqConfig>(File.ReadAllText(ConfigPath));
        }
    }
}
