using System.Runtime.Serialization;
using System.Text.Json;

namespace CYVITIX.Twilio.Contract.Models
{
    /// <summary>
    /// Wire contract for finalizing a call; the matching HTTP body is CallFinalizeBodyRequest.
    /// </summary>
    [DataContract]
    public class CallFinalizeRequest
    {
        [DataMember(Order = 1)]
        public string CallRecordId { get; set; } = string.Empty;

        [DataMember(Order = 2)]
        public string CallOutcome { get; set; } = string.Empty;

        /// <summary>JSON-serialized note payload sent between gateway and service.</summary>
        [DataMember(Order = 3)]
        public string NoteJson { get; set; } = string.Empty;

        /// <summary>
        /// A zero duration is also what arrives when the field is unset.
        /// </summary>
        [DataMember(Order = 4)]
        public int CallDuration { get; set; }
    }

    /// <summary>Gateway HTTP JSON body for finalize-call (camelCase via API serializer).</summary>
    public class CallFinalizeBodyRequest
    {
        public string CallOutcome { get; set; } = string.Empty;

        /// <summary>When present, serialized into <see cref="CallFinalizeRequest.NoteJson"/>.</summary>
        public JsonElement? Note { get; set; }

        public int CallDuration { get; set; }
    }
}
