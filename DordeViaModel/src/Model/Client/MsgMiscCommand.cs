/*
 * Declares two enumerations, one naming a service and one listing miscellaneous commands. Their
 * members get default values counting from zero in declaration order.
 */

namespace DordeVia.Model.Client
{
    public enum ServiceName
    {
        None,
        PAEService,
        ProcessTransaction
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
