/*
 * Two shapes for attaching a contact and outcome to a call record: the contract request carries
 * CallRecordId as field 1, and the body class holds only ContactId and CallOutcome.
 */
using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models
{
    [DataContract]
    public class AddCallContactRequest
    {
        [DataMember(Order = 1)]
        public string CallRecordId { get; set; } = string.Empty;

        [DataMember(Order = 2)]
        public string ContactId { get; set; } = string.Empty;

        [DataMember(Order = 3)]
        public string CallOutcome { get; set; } = string.Empty;
    }

    public class AddCallContactBodyRequest
    {
        public string ContactId { get; set; } = string.Empty;
        public string CallOutcome { get; set; } = string.Empty;
    }
}
