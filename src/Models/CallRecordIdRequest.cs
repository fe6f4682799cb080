/*
 * Wraps a single call record id as field 1, defaulting to empty.
 */
using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models
{
    [DataContract]
    public class CallRecordIdRequest
    {
        [DataMember(Order = 1)]
        public string CallRecordId { get; set; } = string.Empty;
    }
}
