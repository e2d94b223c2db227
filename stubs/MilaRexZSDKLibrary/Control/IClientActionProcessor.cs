/*
 * Replacement for the terminal-service client library (not the real one): what the client does
 * with commands that the service sends of its own accord.
 */
using MilaRexZSDKLibrary.Model.Server;
using System;

namespace MilaRexZSDKLibrary.Control.Interface
{
    public interface IClientActionProcessor
    {
        void ReceivedServerCommand(ServerCommand serverCommand);
        void SetExitHandler(EventHandler exit);
    }
}
