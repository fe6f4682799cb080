/*
 * Carries the previous call record id and the current call record id as fields 1 and 2.
 */
using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models
{
    [DataContract]
    public class ReconnectContactToConferenceRequest
    {
        [DataMember(Order = 1)]
        public string PreviousCallRecordId { get; set; } = string.Empty;

        [DataMember(Order = 2)]
        public string CallRecordId { get; set; } = string.Empty;
    }
}
