using System;

namespace DordeVia.Model
{
    /// <summary>
    /// Thrown where a command form is not implemented.
    /// </summary>
    public class ZSDKNoimplementationException : Exception
    {
        public ZSDKNoimplementationException(string message) : base(message)
        {
        }
    }
}
