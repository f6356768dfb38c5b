using System;
using System.Runtime.Serialization;

namespace TelteRa.CloudZoo
{
    /// <summary>
    /// Base of the cloud-licence exceptions: a message and the exception that caused it.
    /// </summary>
    [Serializable]
    public class TelteRaCloudZooException : Exception {

        public TelteRaCloudZooException(string message, Exception innerException = null)
            : base(message, innerException)
        { }

        //Important: This constructor is needed for serialization.
        public TelteRaCloudZooException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

    }
}
