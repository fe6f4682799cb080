/*
 * Carries the new agent id, the initiating agent id, the current call record id and a new call
 * record id as fields 1 to 4.
 */
using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models
{
    [DataContract]
    public class DialToNewAgentRequest
    {
        [DataMember(Order = 1)]
        public string NewAgentId { get; set; } = string.Empty;

        [DataMember(Order = 2)]
        public string InitiatorAgentId { get; set; } = string.Empty;

        [DataMember(Order = 3)]
        public string CallRecordId { get; set; } = string.Empty;

        [DataMember(Order = 4)]
        public string NewCallRecordId { get; set; } = string.Empty;
    }
}
