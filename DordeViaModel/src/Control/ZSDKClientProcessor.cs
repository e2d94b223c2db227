/*
 * Implements the library's client action processor interface with empty bodies, so received server
 * commands and the exit handler passed in have no effect.
 */
using MilaRexZSDKLibrary.Model.Server;
using System;
using MilaRexZSDKLibrary.Control.Interface;

namespace DordeVia.Control
{
    public class ZSDKClientProcessor : MilaRexZSDKLibrary.Control.Interface.IClientActionProcessor
    {
        public void ReceivedServerCommand(ServerCommand serverCommand)
        {

        }

        public void SetExitHandler(System.EventHandler exit)
        {
        }

    }
}
