using DordeVia.Control;
using DordeVia.Model.Client;
using DordeVia.Model.Client.Messages;
using DordeVia.Model.Client.Messages.EMV;
using DordeVia.Model.Client.Messages.FirmwareUpdate;
using DordeVia.Model.Client.Messages.System;
using DordeVia.Model.Client.Transactions;

namespace DordeVia.Model
{
}
