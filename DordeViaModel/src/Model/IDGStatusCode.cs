using MilaRexZSDKLibrary.Control;
using DordeVia.Model.Client;

namespace DordeVia.Model
{
}
