using DordeVia.Control;
using DordeVia.Model.Client;
using DordeVia.Model.Client.Transactions;

namespace DordeVia.Model
{
}
