/*
 * Declares two enumerations, one naming a service and one listing miscellaneous commands. Their
 * members get default values counting from zero in declaration order.
 */
using DordeVia.Model.Client.Messages.Feature;
using DordeVia.ResponseData;

namespace DordeVia.Model.Client
{
    public enum ServiceName
    {
        None,
        PAEService
    }

    public enum MiscCommand
    {
        SMFGMasterResetIDG,
        SMFGStartSecureTask,
        UMFGStartSecureTask,
        UMFGStopSecureTask,
        UMFGUnlockK81Chip,
        UMFGGetK81ChipSecurityLevel,
        NEOIIStartTransaction
    }
}
