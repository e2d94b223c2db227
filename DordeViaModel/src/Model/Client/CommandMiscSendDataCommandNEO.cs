/*
 * Builds a targeted command whose "Data" content holds a cmd, sub-command, int data array and
 * timeout, and reads back a list of response frames, each with a status code and data. The values
 * come either from raw numbers or from a fixed table keyed by MiscCommand. On the table path the
 * entry is copied first, and then the code decides whether the caller's data and timeout replace
 * it.
 */
using MilaRexZSDKLibrary.Model.Client;
using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace DordeVia.Model.Client
{
    public class CommandMiscSendDataCommandNEO : ClientCommandTargeted
    {
        private MiscSendCommandData commandArgument;

        public CommandMiscSendDataCommandNEO(Func<string> getTargetAction, int cmd, int subCmd, int[] data = null, int TimeoutMS = 3000, Func<string> getTargetIdentifierAction = null, EventHandler receiveResponseEventAction = null, EventHandler<ResponseStatus> commandFinishedAction = null) : base(getTargetAction, getTargetIdentifierAction, receiveResponseEventAction, commandFinishedAction)
        {
            commandArgument = new MiscSendCommandData(cmd, subCmd, data, TimeoutMS);
            _attachedContent.Add("Data", commandArgument);
        }

        public CommandMiscSendDataCommandNEO(Func<string> getTargetAction, MiscCommand command, int[] data = null, int TimeoutMS = 3000, Func<string> getTargetIdentifierAction = null, EventHandler receiveResponseEventAction = null, EventHandler<ResponseStatus> commandFinishedAction = null) : base(getTargetAction, getTargetIdentifierAction, receiveResponseEventAction, commandFinishedAction)
        {
            commandArgument = MiscSendCommandData.GetCommandData(command);

            // Caller data and TimeoutMS replace the table values only when data is passed:
            // UMFGStopSecureTask with data null keeps the table's {0x01} and the copy's 3000 ms,
            // while data {5} with TimeoutMS 5000 sends {5} and 5000.
            if (data != null || commandArgument.Data == null)
            {
                commandArgument.TimeOutMilliSeconds = (ulong)TimeoutMS;
                commandArgument.Data = data;
            }

            _attachedContent.Add("Data", commandArgument);
        }

        public override IServerResponseData GetResponse(object response)
        {
            // Any non-null reply object is first converted to a JObject so it can be mapped onto
            // the frame list type.
            return response == null ? null : JObject.FromObject(response).ToObject<MiscSendDataCommandNeoResponseData>();
        }

        [JsonIgnore]
        public MiscSendDataCommandNeoResponseData CurrentResponsePayload => CurrentResponse.Payload as MiscSendDataCommandNeoResponseData;

        public class MiscSendDataCommandNeoResponseData : IServerResponseData
        {
            public List<ResponseFrame> ResponseFrames { get; set; }
        }

        public class ResponseFrame
        {
            public int StatusCode { get; set; }
            public List<int> Data { get; set; }
        }
    }

    /// <summary>
    /// attachedContent Data
    /// </summary>
    public class MiscSendCommandData
    {
        /// <summary>
        /// Shared lookup of preset cmd, sub-command and data for each MiscCommand; entries given
        /// null or no data get an empty array from the constructor.
        /// </summary>
        private static Dictionary<MiscCommand, MiscSendCommandData> _commandData = new Dictionary<MiscCommand, MiscSendCommandData>()
     {
         {MiscCommand.SMFGMasterResetIDG, new MiscSendCommandData(0x91, 0, null)},
         {MiscCommand.SMFGStartSecureTask, new MiscSendCommandData(0x12, 0, new int[0])},
         {MiscCommand.UMFGStartSecureTask, new MiscSendCommandData(0x90, 0x07, new[] { 0x00 }) },
         {MiscCommand.UMFGStopSecureTask, new MiscSendCommandData(0x90, 0x07, new[] { 0x01 }) },
         {MiscCommand.UMFGUnlockK81Chip, new MiscSendCommandData(0x90, 0x1B) },
         {MiscCommand.UMFGGetK81ChipSecurityLevel, new MiscSendCommandData(0x90, 0x1D) },
         {MiscCommand.NEOIIStartTransaction, new MiscSendCommandData(0x02, 0x40, null) },
     };

        public static MiscSendCommandData GetCommandData(MiscCommand commandType)
        {
            // The dictionary indexer throws KeyNotFoundException for a MiscCommand that has no
            // entry.
            var data = _commandData[commandType];
            // A new instance is returned, so setting Data or TimeOutMilliSeconds on it leaves the
            // shared entry unchanged, though the Data array is the same reference; the timeout
            // falls back to 3000.
            return new MiscSendCommandData(data.Cmd, data.SubCmd, data.Data);
        }

        public MiscSendCommandData(int cmd, int subCmd, int[] data = null, int timeoutMS = 3000)
        {
            Cmd = cmd;
            SubCmd = subCmd;

            // Null data becomes an empty array, so Data is never null right after construction.
            if (data == null)
                Data = new int[0];
            else
                Data = data;

            TimeOutMilliSeconds = (ulong)timeoutMS;
        }

        public int Cmd { get; private set; }
        public int SubCmd { get; private set; }
        public int[] Data { get; set; }
        public ulong TimeOutMilliSeconds { get; set; }
    }
}
