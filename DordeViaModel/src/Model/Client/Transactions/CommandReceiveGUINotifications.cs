/*
 * Describes the request and response shapes for fetching GUI notifications over a targeted
 * connection. The constructor stores a ReceiveGUINotificationsRequestData under the Data key of
 * the command's attached content. When a reply arrives, GetResponse converts the raw object into a
 * GuiNotificationInfo. Newtonsoft fills its nested LCD, LED, buzzer, touch panel and screen-event
 * objects by matching JSON property names to their public fields. CurrentResponsePayload then
 * returns that result typed.
 */
using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace DordeVia.Model.Client.Transactions
{
    public class ReceiveGUINotificationsRequestData
    {
        /// <summary>
        /// Timeout is fixed at construction. The private setter keeps the request unchanged
        /// afterwards, while the public getter is still what JSON serialization reads.
        /// </summary>
        public ReceiveGUINotificationsRequestData(ushort timeout)
        {
            Timeout = timeout;
        }

        public ushort Timeout { get; private set; }
    }

    /// <summary>
    /// Fields missing from the incoming JSON keep their defaults, so LcdInfo or GuiInfo can be null
    /// after GetResponse.
    /// </summary>
    public class GuiNotificationInfo : IServerResponseData
    {
        public byte ResponseType;                     // 0x00: TLV_DATA_CONT_ScreenMode, 0x01: TLV_DATA_CONT_GUIEventCallbackMode
        public ContactLCDDisplayControlInfo LcdInfo;
        public ObjectEventCallBackInfo GuiInfo;
    }

    /// <summary>
    /// Each Length field sits beside the value it describes, and nothing here checks that a length
    /// matches its array, list or string.
    /// </summary>
    public class ContactLCDDisplayControlInfo : IServerResponseData
    {
        public byte DisplayMode;                                                             // 0x00: switch screen, 0x01: disable_switch
        public ushort TimeoutLength;
        public byte[] TimeoutValue;                                                       // unsigned 16bit
        public ushort DisplayMessageLanguageLength;
        public string DisplayMessageLanguage;                                    // 14 bytes
        public ushort DisplayMessageControlLength;
        public System.Collections.Generic.List<DisplayMessageControlInfo> DisplayMessageControlInfoList;
        public ushort BackLightTimerLength;
        public byte[] BackLightTimerValue;                                                // unsigned 16bit
        public LEDStateInfo LedStateInfo;
        public BuzzerAudioInfo BuzzerAudioInfo;
        public NotifyTouchPanelInfo NotifyTouchPanelInfo;
        public byte[] UiEventControl;                                                        // The Event parameter is defined in [TLV_GLABAL_CONT_ScreenIDAndTouchStatus] Byte 13(buzzer_event), Byte 14(led_event), Byte 16(touch_event)
    }

    public class NotifyTouchPanelInfo : IServerResponseData
    {
        public ushort xCoordinate;
        public ushort yCoordinate;
        public byte Event;                      // 0000: no touch, 0x01: touch up, 0x02: touch down
    }

    public class BuzzerAudioInfo : IServerResponseData
    {
        public byte Event;                      // 0x00: disabled, 0x01: start, 0x02: stop
    }

    public class LEDStateInfo : IServerResponseData
    {
        public byte LedId;
        public byte LedState;
    }

    public class DisplayMessageControlInfo : IServerResponseData
    {
        public byte Line;                       // allowable range: 0x00 ~ 0x0A
        public byte LcdCode;                    // valid if this message is registered by the SDK XML
        public bool IsLCDCode;
        public string LcdMessage;                   // invalid if [TLV_LCDDisplayMessageControl_DisplayCode] is NOT 0xFF
    }

    public class ObjectEventCallBackInfo : IServerResponseData
    {
        public ushort ScreenID;
        public string ScreenName;
        public ushort ElementID;
        public string ElementName;
        public byte[] parameter;
    }

    public class CommandReceiveGUINotifications : ClientCommandTargeted
    {
        public CommandReceiveGUINotifications()
            : base()
        {
        }

        public CommandReceiveGUINotifications(
            Func<string> getTargetAction,
            ReceiveGUINotificationsRequestData data,
            Func<string> getTargetIdentifierAction = null,
            EventHandler receiveResponseAction = null,
            EventHandler<ResponseStatus> commandFinishedAction = null)
            : base(getTargetAction, getTargetIdentifierAction, receiveResponseAction, commandFinishedAction)
        {
            // The request object itself is attached, so its Timeout property is what appears under
            // Data.
            _attachedContent.Add("Data", data);
        }

        /// <summary>
        /// A null response returns null, not an empty GuiNotificationInfo. Any other response goes
        /// through JObject.FromObject, which accepts a JObject or a typed instance alike. ToObject
        /// then maps it onto GuiNotificationInfo by property name, recursing into the nested
        /// classes. A response that does not serialize to a JSON object makes FromObject throw.
        /// </summary>
        public override IServerResponseData GetResponse(object response)
        {
            IServerResponseData r = null;
            if (response != null)
            {
                r = JObject.FromObject(response).ToObject<GuiNotificationInfo>();
            }
            return r;
        }

        [JsonIgnore]
        public GuiNotificationInfo CurrentResponsePayload
        {
            get { return CurrentResponse.Payload as GuiNotificationInfo; }
        }
    }
}
