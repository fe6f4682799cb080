using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models
{
    /// <summary>
    /// Describes a divert attempt after the parent leg has ended, built from Twilio's dial action
    /// callback.
    /// </summary>
    [DataContract]
    public class CallDivertingRequest
    {
        [DataMember(Order = 1)]
        public string TenantCode { get; set; } = string.Empty;

        [DataMember(Order = 2)]
        public string UserId { get; set; } = string.Empty;

        /// <summary>Echoed back to GW so it can identify which parent leg to bridge.</summary>
        [DataMember(Order = 3)]
        public string CorrelationToken { get; set; } = string.Empty;

        /// <summary>The parent (agent-side) leg SID that has already ended.</summary>
        [DataMember(Order = 4)]
        public string CallSid { get; set; } = string.Empty;

        /// <summary>DB identifier of the originating call record.</summary>
        [DataMember(Order = 5)]
        public string CallRecordId { get; set; } = string.Empty;

        /// <summary>Raw From value from the original TwiML (may be a client identity or E.164 number).</summary>
        [DataMember(Order = 6)]
        public string From { get; set; } = string.Empty;

        /// <summary>Forwarding number captured as query param at TwiML generation time (e.g. "client:id" or "+E.164").</summary>
        [DataMember(Order = 7)]
        public string DivertingNumber { get; set; } = string.Empty;

        /// <summary>Twilio DialCallStatus from the action callback ("no-answer", "failed", "busy", "completed").</summary>
        [DataMember(Order = 8)]
        public string DialCallStatus { get; set; } = string.Empty;

        /// <summary>Twilio CallStatus of the parent leg (e.g. "completed").</summary>
        [DataMember(Order = 9)]
        public string CallStatus { get; set; } = string.Empty;
    }
}
