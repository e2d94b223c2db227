namespace DordeVia.Model
{
}
