/*
 * Example host program: does the host SDK's part. It loads the settings, starts the controller,
 * prints what the host callbacks receive and runs the reader operations typed on standard input.
 */
using DordeVia.Control;
using DordeVia.Model;
using DordeVia.Model.Client;
using IDTechSDK;
using MilaRexZSDKLibrary.Control;
using MilaRexZSDKLibrary.Model.Client;
using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using TorvoVio;

namespace Example
{
    /// <summary>
    /// Turns each line of standard input into a call. Run handles quit, devices and send itself;
    /// any other first word is looked up as a method of the operation types, and Call invokes it on
    /// that type's SharedController with arguments parsed from the other words. Send builds a
    /// command class from a JSON array of constructor arguments, routes it to a reader or the
    /// client session, and waits for it to finish. Main assigns the host callbacks and starts the
    /// controller before it reads the first line.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Run searches these in order, so when two types share a method name, the earlier type's
        /// method wins.
        /// </summary>
        private static readonly Type[] Operations =
        {
            typeof(IDTech_device_zmq), typeof(IDTech_emv_zmq), typeof(IDTech_ctls_zmq), typeof(IDTech_config_zmq),
            typeof(IDTech_pin_zmq), typeof(IDTech_msr_zmq), typeof(IDTech_icc_zmq), typeof(IDTech_lcd_zmq),
        };

        public static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                // Set first, so every later ZmqConfig.GetConfig reads this file.
                ZmqConfig.ConfigPath = args[0];
            }
            // Each operation's call is traced on the console.
            LogManager.Setup().LoadConfiguration(c => c.ForLogger("Trace").WriteToConsole("trace: ${message}"));
            IDT_Device.ConnectedCallback = (type, serial, ident) => Console.WriteLine("connected: " + ident + " " + serial);
            IDT_Device.DisconnectedCallback = (type, serial, ident) => Console.WriteLine("disconnected: " + ident);
            IDT_Device.MessageCallback = message => Console.WriteLine("message: " + message);
            // Command 0x02, status 0x08 and data {0x01} print 020801; null data adds nothing.
            IDT_Device.DataCallback = (comm, command, status, data) => Console.WriteLine("frame for " + comm.ident + ": " + Hex(new[] { command, status }.Concat(data ?? new byte[0]).ToArray()));
            Console.WriteLine("InitController: " + VeltaZo.InitController());

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    if (!Run(line.Trim()))
                    {
                        break;
                    }
                }
                catch (Exception e)
                {
                    // GetBaseException unwraps the TargetInvocationException of a reflected call,
                    // so the operation's own message prints, and the loop goes on.
                    Console.WriteLine("error: " + e.GetBaseException().Message);
                }
            }
        }

        /// <summary>
        /// Runs one input line; false ends the program.
        /// </summary>
        private static bool Run(string line)
        {
            // The third part keeps the rest of the line, spaces included: send CommandX [1, 2] R1
            // gives send, CommandX and [1, 2] R1.
            var parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return true;
            }
            switch (parts[0])
            {
                case "quit":
                    Console.WriteLine(VeltaZo.killZMQ());
                    return false;
                case "devices":
                    foreach (var device in VeltaZo.Devices ?? Enumerable.Empty<PeripheralDevice>())
                    {
                        Console.WriteLine(device.ID + (device.Connected ? " connected" : " not connected"));
                    }
                    return true;
                case "send":
                    Send(parts.Length > 1 ? parts[1] : throw new ArgumentException("send <CommandClass> [JSON array] [reader]"), parts.Length > 2 ? parts[2] : "");
                    return true;
            }
            // GetMethod with only a name finds public static or instance methods, and throws if
            // one type overloads that name.
            var method = Operations.Select(t => t.GetMethod(parts[0])).FirstOrDefault(m => m != null);
            if (method == null)
            {
                throw new ArgumentException("unknown command " + parts[0]);
            }
            // Split again without a limit, since the three-part split joins all words after the
            // second.
            Call(method, line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).ToArray());
            return true;
        }

        /// <summary>
        /// Calls an operation: the words fill its in-parameters in order (byte arrays as hex), one
        /// more word names the reader, and the out values are printed after the return code.
        /// </summary>
        private static void Call(MethodInfo method, string[] words)
        {
            TraceUtilities.LogMethodCall(method.Name, string.Join(" ", words));
            var parameters = method.GetParameters();
            // Ref and out parameters, the one named zmq and CallBackIP parameters are filled
            // otherwise, not from words.
            var inputs = parameters.Where(p => !p.ParameterType.IsByRef && p.Name != "zmq" && p.ParameterType != typeof(CallBackIP)).ToList();
            // For (byte[] data, int timeout = 0), one to three words pass; only a third word names
            // the reader, since the reader word is read at index inputs.Count.
            if (words.Length < inputs.Count(p => !p.HasDefaultValue) || words.Length > inputs.Count + 1)
            {
                throw new ArgumentException(method.Name + "(" + string.Join(", ", inputs.Select(p => p.ParameterType.Name + " " + p.Name)) + ") [reader]");
            }
            var values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                var p = parameters[i];
                int input = inputs.IndexOf(p);
                // Missing words give the parameter's default or null, which also seeds ref and out
                // parameters.
                if (p.Name == "zmq")
                    values[i] = Reader(words.Length > inputs.Count ? words[inputs.Count] : null);
                else if (p.ParameterType == typeof(CallBackIP))
                    values[i] = (CallBackIP)((comm, command, status, data) => Console.WriteLine("transaction callback: " + command.ToString("X2") + " " + status.ToString("X2") + " " + Hex(data)));
                else if (input >= 0 && input < words.Length)
                    values[i] = Parse(words[input], p.ParameterType);
                else
                    values[i] = p.HasDefaultValue ? p.DefaultValue : null;
            }
            var controller = method.DeclaringType.GetProperty("SharedController").GetValue(null);
            Console.WriteLine(method.Invoke(controller, values));
            // Invoke writes ref and out results back into values, so they are read only after the
            // call.
            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i].ParameterType.IsByRef)
                {
                    Console.WriteLine(parameters[i].Name + " = " + (values[i] is byte[] bytes ? Hex(bytes) : values[i]));
                }
            }
        }

        /// <summary>
        /// Sends a command class: to the reader when its first argument is the target, else to the
        /// service; prints the status and payload of each reply.
        /// </summary>
        private static void Send(string name, string rest)
        {
            // Takes the first ClientCommand subclass of that simple name in the assembly that
            // defines CommandServerInformation.
            var type = typeof(CommandServerInformation).Assembly.GetTypes().FirstOrDefault(t => t.Name == name && typeof(ClientCommand).IsAssignableFrom(t));
            if (type == null)
            {
                throw new ArgumentException("unknown command class " + name);
            }
            rest = rest.Trim();
            // For [1, "ab"] R1, end is 9, giving the array and reader R1; without a ], LastIndexOf
            // gives -1, end is 0, and the whole rest names the reader.
            int end = rest.StartsWith("[") ? rest.LastIndexOf(']') + 1 : 0;
            var json = end > 0 ? JArray.Parse(rest.Substring(0, end)) : new JArray();
            string reader = rest.Substring(end).Trim();

            // String payloads print as text, others as JSON.
            EventHandler received = (s, e) =>
            {
                var response = ((ClientCommand)s).CurrentResponse;
                Console.WriteLine(response.Status + " " + (response.Payload is ServerReponseDataString ? response.Payload.ToString() : JsonConvert.SerializeObject(response.Payload)));
            };
            bool targeted = typeof(ClientCommandTargeted).IsAssignableFrom(type);
            ParameterInfo[] parameters = null;
            object[] args = null;
            // The first constructor, longest first, whose parameters after the target take the
            // JSON values.
            foreach (var ctor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                parameters = ctor.GetParameters();
                // A targeted constructor needs Func<string> first and room for every JSON value
                // after it, as SendCommand's filter does; an untargeted constructor that is too
                // short fails the args.Length check below.
                if (targeted && (parameters.Length <= json.Count || parameters[0].ParameterType != typeof(Func<string>)))
                    continue;
                try
                {
                    // A failed conversion tries the next shorter constructor; the first one that
                    // converts keeps its parameters and args.
                    args = parameters.Skip(targeted ? 1 : 0).Take(json.Count).Select((p, i) => json[i].ToObject(p.ParameterType)).ToArray();
                    break;
                }
                catch (Exception e) when (e is JsonException || e is ArgumentException || e is FormatException || e is InvalidCastException)
                {
                }
            }
            if (args == null || args.Length < json.Count)
            {
                throw new ArgumentException("no constructor of " + name + " takes " + json.ToString(Formatting.None));
            }

            ClientCommand command;
            if (targeted)
            {
                // SendCommand chooses its own constructor, the shortest that accepts these values,
                // which may differ from the one matched here; timeout 0 keeps the command's own.
                var sendCommand = typeof(PeripheralDevice).GetMethod("SendCommand").MakeGenericMethod(type);
                command = (ClientCommand)sendCommand.Invoke(Reader(reader), new object[] { args, received, null, true, 0 });
            }
            else
            {
                // Every EventHandler after the JSON values gets received; the rest take their
                // defaults or null.
                var values = parameters.Select((p, i) => i < args.Length ? args[i] : p.ParameterType == typeof(EventHandler) ? received : p.HasDefaultValue ? p.DefaultValue : null).ToArray();
                command = (ClientCommand)type.GetConstructor(parameters.Select(p => p.ParameterType).ToArray()).Invoke(values);
                // Untargeted commands go through the shared client session, not a reader's
                // connector.
                ZSDKClientSession.GetInstance().Send(command);
            }
            // No further input is read until the command finishes or times out.
            while (!command.TaskFinished)
            {
                Thread.Sleep(10);
            }
            Console.WriteLine(command.IsTimeout ? "timeout" : "finished");
        }

        private static PeripheralDevice Reader(string id)
        {
            var devices = VeltaZo.Devices ?? Enumerable.Empty<PeripheralDevice>();
            // An empty id picks the first reader; an unknown id or an empty list throws.
            var device = string.IsNullOrEmpty(id) ? devices.FirstOrDefault() : devices.FirstOrDefault(d => d.ID == id);
            return device ?? throw new ArgumentException("no reader " + id);
        }

        private static object Parse(string word, Type type)
        {
            // For a value type, the word null falls through, is parsed as text and throws.
            if (word == "null" && !type.IsValueType)
                return null;
            if (word == "\"\"")
                word = "";
            // Hex, two digits a byte: 0A1B gives {0x0A, 0x1B}, while 0A1 is refused.
            if (type == typeof(byte[]) && word.Length % 2 != 0)
                throw new FormatException("hex bytes expected: " + word);
            if (type == typeof(byte[]))
                return Enumerable.Range(0, word.Length / 2).Select(i => Convert.ToByte(word.Substring(i * 2, 2), 16)).ToArray();
            // A byte is hex, so 10 gives 16, while other numbers parse as decimal: 10 for an int
            // gives 10.
            if (type == typeof(byte))
                return Convert.ToByte(word, 16);
            return Convert.ChangeType(word, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static string Hex(byte[] data)
        {
            return data == null ? "" : BitConverter.ToString(data).Replace("-", "");
        }
    }
}
