using IDTechZSDKLibrary.Control;
using DordeVia.Model.Client;

namespace DordeVia.Model
{
}
