using DordeVia.Model.Client.Transactions;
using Newtonsoft.Json.Linq;
using System;

namespace DordeVia.Control
{
    public class Delegates
    {
        public delegate void GuiDelegate(GuiNotificationInfo Data, string ident);
        public delegate void CommDelegate(String msg);

        public static GuiDelegate guiDelegate = null;
        public static CommDelegate commDelegate = null;

        /// <summary>
        /// Extracts the "Data" member of the raw JSON and parses it into GuiNotificationInfo.
        /// Malformed JSON throws before the UI delegate is reached, and no delegate means the event
        /// is dropped.
        /// </summary>
        static void GuiResultDel(String response, String ident)
        {
            // Convert the data & send it to the UI
            GuiNotificationInfo GuiData = IDTechSDK.JSON.Parse<GuiNotificationInfo>(Convert.ToString(JObject.Parse(response)["Data"]));
            // Checks for null because no UI handler may be registered yet.
            if (guiDelegate != null)
            {
                guiDelegate(GuiData, ident);
            }
        }

        /** <summary>Set the Delegate function to be called when an Gui Event is triggered</summary> */
        public static void setGuiResultDelegate(GuiDelegate del)
        {
            // Only sign up for the delegation once
            if (guiDelegate != null && guiDelegate == del)
            {
                // Re-registering the same handler returns early, which avoids another call to the
                // connector.
                return;
            }

            // Tell the lower level to call us back
            MilaRexZSDKLibrary.Control.ZSDKServerConnector.setGuiResultDelegate(GuiResultDel);

            // Clear out the old one and set this one as the new one
            guiDelegate = null;
            // GuiResultDel is always the handler given to the connector, so swapping UI handlers
            // only replaces this static field.
            guiDelegate = del;
        }

        /// <summary>
        /// Forwards connection messages to the UI. If none is registered they are dropped.
        /// </summary>
        static void ServerCommDelegate(String msg)
        {
            if (commDelegate != null)
            {
                commDelegate(msg);
            }
        }

        /** <summary>Set the Delegate function to be called when server communication is started or finished</summary> */
        public static void setCommDelegate(CommDelegate del)
        {
            // Only sign up for the delegation once
            if (commDelegate != null && commDelegate == del)
            {
                // Only a repeat of the same handler is skipped. A different handler re-registers
                // with the connector and replaces the old one.
                return;
            }

            // Tell the lower level to call us back
            MilaRexZSDKLibrary.Control.ZSDKServerConnector.setCommDelegate(ServerCommDelegate);

            // Clear out the old one and set this one as the new one
            commDelegate = null;
            commDelegate = del;
        }
    }
}
