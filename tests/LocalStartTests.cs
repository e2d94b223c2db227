/*
 * Runs the example program under mono with a configuration that names the TerminalService and
 * PaeService builds, so the controller launches them itself. The test then drives the example
 * through its standard input and checks its standard output line by line. After one command it
 * kills TerminalService and expects the controller to start it again and reconnect READER-2.
 * Finally it sends quit and expects both the example and TerminalService to end; Built supplies
 * every program path.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The example program with ZmqServerPath naming the stand-in program, which the controller
    /// starts itself, and again after it went away, here over a websocket.
    /// </summary>
    public class LocalStartTests
    {
        /// <summary>
        /// Finds a sibling project's build output from the test assembly's folder, assuming the
        /// layout project/bin/&lt;configuration&gt;/net48: from root/tests/bin/Debug/net48 four
        /// levels up is root, so Built("example", "Example.exe") gives
        /// root/example/bin/Debug/net48/Example.exe.
        /// </summary>
        private static string Built(string project, string file)
        {
            var dir = Path.GetDirectoryName(new Uri(typeof(LocalStartTests).Assembly.CodeBase).LocalPath);
            return Path.GetFullPath(Path.Combine(dir, "..", "..", "..", "..", project, "bin", Path.GetFileName(Path.GetDirectoryName(dir)), "net48", file));
        }

        [Fact]
        public void ControllerStartsTheProgramsAndKillZMQEndsTheService()
        {
            var config = Path.Combine(Path.GetTempPath(), "ZmqConfig-local.json");
            File.WriteAllText(config, JsonConvert.SerializeObject(new
            {
                EnableZMQ = true,
                UseZmqServer = true,
                ZmqServerAddress = "localhost",
                ZmqServerPath = Built("stubs/TerminalService", "TerminalService"),
                UseWebsockets = true,
                UsePaeServer = true,
                PaeServerPath = Built("stubs/PaeService", "PaeService"),
            }));
            var example = Process.Start(new ProcessStartInfo("mono", "\"" + Built("example", "Example.exe") + "\" \"" + config + "\"") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            try
            {
                var output = new List<string>();
                string line;
                // Collects every line printed before the first one starting with InitController;
                // if the stream ends first, the loop stops and the asserts below fail.
                while ((line = example.StandardOutput.ReadLine()) != null && !line.StartsWith("InitController"))
                    output.Add(line);
                Assert.Contains("Terminal service stand-in listening on ws://127.0.0.1:42502", output);
                Assert.Contains("connected: READER-2 5300A11002", output);
                // Exactly one TerminalService process must be running, while PaeService only has
                // to have at least one.
                Assert.Single(Process.GetProcessesByName("TerminalService"));
                Assert.NotEmpty(Process.GetProcessesByName("PaeService"));

                // The PAE program shares the console: its line may come at any time.
                string Next()
                {
                    string next;
                    while ((next = example.StandardOutput.ReadLine()) == "PAE program stand-in running")
                    {
                    }
                    return next;
                }
                example.StandardInput.WriteLine("config_getSerialNumber READER-1");
                Assert.Equal("trace: Call(method=config_getSerialNumber, words=READER-1) called by Program.Run()", Next());
                Assert.Equal("RETURN_CODE_DO_SUCCESS", Next());
                Assert.Equal("sNumber = 5300A11001", Next());

                // The service goes away: the controller starts it again and reconnects.
                foreach (var process in Process.GetProcessesByName("TerminalService"))
                    process.Kill();
                // ReadLine blocks, so the search runs on a task and the wait below bounds it at 30
                // seconds; a null result means the output ended before READER-2 reconnected.
                var reconnected = Task.Run(() =>
                {
                    string next;
                    while ((next = Next()) != null && next != "connected: READER-2 5300A11002")
                    {
                    }
                    return next;
                });
                Assert.True(reconnected.Wait(30000));
                Assert.NotNull(reconnected.Result);
                Assert.Single(Process.GetProcessesByName("TerminalService"));

                example.StandardInput.WriteLine("quit");
                Assert.True(example.WaitForExit(10000));
                // After the example exits, TerminalService must disappear within WaitFor's poll of
                // about ten seconds.
                ServiceFixture.WaitFor(() => Process.GetProcessesByName("TerminalService").Length == 0);
            }
            finally
            {
                // Runs even when an assert fails, so no example, TerminalService or PaeService
                // process outlives the test; the kills go by process name and so hit every process
                // with those names.
                if (!example.HasExited)
                    example.Kill();
                foreach (var process in Process.GetProcessesByName("TerminalService").Concat(Process.GetProcessesByName("PaeService")))
                    process.Kill();
            }
        }
    }
}
