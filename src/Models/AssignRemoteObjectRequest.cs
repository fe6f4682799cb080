using System.Runtime.Serialization;
using System.Text.Json;

namespace CYVITIX.Twilio.Contract.Models
{
    /// <summary>
    /// Wire contract: field numbers must never change or be reused once clients depend on them.
    /// </summary>
    [DataContract]
    public class AssignRemoteObjectRequest
    {
        [DataMember(Order = 1)]
        public string? CallId { get; set; }

        /// <summary>Serialized JSON for the external row (from portal); prefer for gRPC — field 2.</summary>
        [DataMember(Order = 2)]
        public string? ContactDetailsJson { get; set; }

        /// <summary>Same shape as <see cref="CallInitiateRequest.ContactDetails"/>.</summary>
        public JsonElement? ContactDetails { get; set; }
    }
}
