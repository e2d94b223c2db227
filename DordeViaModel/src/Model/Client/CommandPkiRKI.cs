/*
 * Defines a targeted PKI command that adds no content or reply mapping of its own.
 */
using MilaRexZSDKLibrary.Model.Client;
using MilaRexZSDKLibrary.Model.Server;
using System;

namespace DordeVia.Model.Client
{
    public class CommandPkiRKI : ClientCommandTargeted
    {
        public CommandPkiRKI() : base()
        {

        }

        public CommandPkiRKI(Func<string> getTargetAction,
            Func<string> getTargetIdentifierAction = null,
            EventHandler receiveResponseAction = null,
            EventHandler<ResponseStatus> commandFinishedAction = null) :
            base(getTargetAction, getTargetIdentifierAction, receiveResponseAction, commandFinishedAction)
        {
            // Only this constructor sets the three-minute timeout; the parameterless constructor
            // keeps whatever timeout the base sets.
            _timeout = new TimeSpan(0, 3, 0);
        }
    }
}
