/*
 * Carries the inputs for starting a call: nullable from and to values with their ids, the
 * campaign, event, list and team ids, and contact details as JSON text.
 */
using System.Runtime.Serialization;
using System.Text.Json;

namespace CYVITIX.Twilio.Contract.Models
{
    [DataContract]
    public class CallInitiateRequest
    {
        /// <summary>
        /// Every contract field here is nullable and has no initializer. A value the sender leaves
        /// unset arrives as null, unlike the empty-string defaults used by most other requests in
        /// this namespace.
        /// </summary>
        [DataMember(Order = 1)]
        public string? From { get; set; }

        [DataMember(Order = 2)]
        public string? FromId { get; set; }

        [DataMember(Order = 3)]
        public string? To { get; set; }

        [DataMember(Order = 4)]
        public string? ToId { get; set; }

        [DataMember(Order = 5)]
        public string? CampaignId { get; set; }

        [DataMember(Order = 6)]
        public string? CallEventId { get; set; }

        [DataMember(Order = 7)]
        public string? CallEventRemoteId { get; set; }

        [DataMember(Order = 8)]
        public string? CallListId { get; set; }

        [DataMember(Order = 9)]
        public string? AssignedTeamId { get; set; }

        /// <summary>Serialized JSON (object or primitive); prefer for gRPC — field 10.</summary>
        [DataMember(Order = 10)]
        public string? ContactDetailsJson { get; set; }

        /// <summary>In-process only; not part of the gRPC contract.</summary>
        public JsonElement? ContactDetails { get; set; }
    }
}
