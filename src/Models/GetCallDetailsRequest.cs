/*
 * Asks for a call record's details, with a flag that marks the record as a conference.
 */
using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models
{
    [DataContract]
    public class GetCallDetailsRequest
    {
        [DataMember(Order = 1)]
        public string CallRecordId { get; set; } = string.Empty;

        [DataMember(Order = 2)]
        public bool IsConference { get; set; }
    }
}
