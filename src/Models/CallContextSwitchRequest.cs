/*
 * Carries a call context change. The contract request numbers CallRecordId, ActivityContext and
 * ReferenceId as fields 1 to 3, and the unattributed body class repeats the last two without the
 * record id.
 */
using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models
{
    [DataContract]
    public class CallContextSwitchRequest
    {
        [DataMember(Order = 1)]
        public string CallRecordId { get; set; } = string.Empty;

        [DataMember(Order = 2)]
        public string ActivityContext { get; set; } = string.Empty;

        [DataMember(Order = 3)]
        public string ReferenceId { get; set; } = string.Empty;
    }

    public class CallContextSwitchBodyRequest
    {
        public string ActivityContext { get; set; } = string.Empty;
        public string ReferenceId { get; set; } = string.Empty;
    }
}
