/*
 * Carries a forwarding target by user, team or phone number, together with the call record id, the
 * direction and an optional transfer type.
 */
using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models
{
    [DataContract]
    public class CallForwardRequest
    {
        /// <summary>
        /// Field numbers come from Order, not from declaration position. TransferType is therefore
        /// field 6, after CallDirection, even though it is listed first.
        /// </summary>
        [DataMember(Order = 6)]
        public string? TransferType { get; set; }

        [DataMember(Order = 1)]
        public string UserId { get; set; } = string.Empty;

        [DataMember(Order = 2)]
        public string TeamId { get; set; } = string.Empty;

        [DataMember(Order = 3)]
        public string PhoneNumber { get; set; } = string.Empty;

        [DataMember(Order = 4)]
        public string CallRecordId { get; set; } = string.Empty;

        [DataMember(Order = 5)]
        public string CallDirection { get; set; } = string.Empty;
    }
}
