/*
 * Signals that a newly logged-in account differs from the account Rhino is currently using, with
 * localized default messages or a caller-supplied message, each optionally wrapping an inner
 * exception.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace TelteRa.CloudZoo
{
    [Serializable]
    public class TelteRaCloudZooAuthTokenMismatchException : TelteRaCloudZooException {

        /// <summary>
        /// The format swaps parameter order, so newUsername fills {0} and currentUsername fills {1}
        /// in the message.
        /// </summary>
        public TelteRaCloudZooAuthTokenMismatchException(string currentUsername, string newUsername, Exception innerException = null)
            : base(String.Format(global::Rhino.UI.Localization.LocalizeString("The account you logged in as ({0}) is different from the one you are currently using in Rhino ({1}).", 18), newUsername, currentUsername), innerException)
        { }

        public TelteRaCloudZooAuthTokenMismatchException(string message, Exception innerException = null)
            : base(message, innerException)
        { }

        /// <summary>
        /// Uses a generic localized message that names neither account.
        /// </summary>
        public TelteRaCloudZooAuthTokenMismatchException(Exception innerException = null)
            : base(global::Rhino.UI.Localization.LocalizeString("The credentials of the newly logged in user are not the same as the currently logged in user.", 6), innerException)
        { }

        //Important: This constructor is needed for serialization.
        public TelteRaCloudZooAuthTokenMismatchException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

    }
}
