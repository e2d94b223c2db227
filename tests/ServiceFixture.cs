/*
 * Launches the TerminalService build under mono on a free loopback port, points the controller's
 * configuration file at it and starts the controller. Connect, disconnect, message and data
 * callbacks are recorded in lists. Tests then look up readers with Reader, send commands with
 * either Send overload and poll with WaitFor, and Dispose kills the service process.
 * ServiceCollection makes xUnit share one instance across the service collection.
 */
using DordeVia.Model;
using IDTechSDK;
using MilaRexZSDKLibrary.Control;
using MilaRexZSDKLibrary.Model.Client;
using MilaRexZSDKLibrary.Model.Server;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TorvoVio;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts the terminal-service stand-in on a free loopback port and the controller against it,
    /// as the example program does.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        public readonly Process Service;
        public readonly List<string> Connected = new List<string>();
        public readonly List<string> Disconnected = new List<string>();
        public readonly List<string> Messages = new List<string>();
        public readonly List<byte[]> Frames = new List<byte[]>();

        public ServiceFixture()
        {
            // Binding port 0 lets the system pick a free port, which is read and then released so
            // the service can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var dir = Path.GetDirectoryName(new Uri(typeof(ServiceFixture).Assembly.CodeBase).LocalPath);
            var exe = Path.GetFullPath(Path.Combine(dir, "..", "..", "..", "..", "stubs", "TerminalService", "bin", Path.GetFileName(Path.GetDirectoryName(dir)), "net48", "TerminalService.exe"));
            Service = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" --port " + port) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            // Blocks until the service prints its first line, which is discarded, before the
            // controller is configured.
            Service.StandardOutput.ReadLine();

            var config = Path.Combine(Path.GetTempPath(), "ZmqConfig-" + port + ".json");
            File.WriteAllText(config, "{ \"EnableZMQ\": true, \"UseZmqServer\": true, \"ZmqServerPath\": \"localhost:" + port + "\" }");
            // Set before InitController runs below, so the controller starts against this file;
            // here ZmqServerPath holds localhost:port, not a program path.
            ZmqConfig.ConfigPath = config;

            // Callbacks can run off the test thread, so each list is locked while adding; a
            // Connected entry reads like "READER-2 5300A11002".
            IDT_Device.ConnectedCallback = (t, serial, ident) => { lock (Connected) Connected.Add(ident + " " + serial); };
            IDT_Device.DisconnectedCallback = (t, serial, ident) => { lock (Disconnected) Disconnected.Add(ident); };
            IDT_Device.MessageCallback = m => { lock (Messages) Messages.Add(m); };
            // Each frame is the command byte, then the status byte, then the data, which must not
            // be null for Concat.
            IDT_Device.DataCallback = (comm, command, status, data) => { lock (Frames) Frames.Add(new[] { command, status }.Concat(data).ToArray()); };
            VeltaZo.InitController();
        }

        public PeripheralDevice Reader(string id)
        {
            // First throws if no device has that ID, for example before the reader has connected.
            return VeltaZo.Devices.First(d => d.ID == id);
        }

        /// <summary>
        /// Sends T to the reader and waits until it has finished.
        /// </summary>
        public static T Send<T>(PeripheralDevice reader, params object[] args) where T : ClientCommandTargeted
        {
            var command = reader.SendCommand<T>(args);
            VeltaZo.WaitForResponse(command);
            return command;
        }

        /// <summary>
        /// Sends a command to the service itself and waits until it has finished.
        /// </summary>
        public static T Send<T>(T command) where T : ClientCommand
        {
            ZSDKClientSession.GetInstance().Send(command);
            VeltaZo.WaitForResponse(command);
            return command;
        }

        /// <summary>
        /// Polls up to 100 times at 100 ms, about ten seconds, then asserts the condition once
        /// more, so a condition that never becomes true fails the test.
        /// </summary>
        public static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition());
        }

        public void Dispose()
        {
            Service.Kill();
        }
    }

    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
