using System.Runtime.Serialization;

namespace Ixledor.ui.FileTransfer
{
    /// <summary>
    /// Marked for data contract serialisation so these values can cross a service boundary.
    /// </summary>
    [DataContract]
    public enum FT_Status
    {
        /// <summary>
        /// Offered or received and not answered yet; the state of a new transfer.
        /// </summary>
        [EnumMember]
        WAITING,
        [EnumMember]
        OFFERED,
        [EnumMember]
        TRANSFERRING,
        [EnumMember]
        COMPLETE,
        [EnumMember]
        REJECTED,
        [EnumMember]
        FAILURE
    }
}
