/*
 * Carries a call-status callback. The first seven members are non-null identifiers for user,
 * contact, call record, tenant, correlation token, call type and remote id; the rest are nullable
 * fields of the status payload. Order values fix the serialized numbering, so a new field takes a
 * number after 22.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Twilio.Contract.Models;

[DataContract]
public class CallStatusCallbackRequest
{
    [DataMember(Order = 1)] public string UserId { get; set; } = string.Empty;
    [DataMember(Order = 2)] public string ContactId { get; set; } = string.Empty;
    [DataMember(Order = 3)] public string CallRecordId { get; set; } = string.Empty;
    [DataMember(Order = 4)] public string TenantCode { get; set; } = string.Empty;
    [DataMember(Order = 5)] public string CorrelationToken { get; set; } = string.Empty;
    [DataMember(Order = 6)] public string CallType { get; set; } = string.Empty;
    [DataMember(Order = 7)] public string CallRemoteId { get; set; } = string.Empty;
    /// <summary>
    /// Nullable, so a field absent from the callback stays null instead of becoming an empty
    /// string.
    /// </summary>
    [DataMember(Order = 8)] public string? AccountSid { get; set; }
    [DataMember(Order = 9)] public string? ParentCallSid { get; set; }
    [DataMember(Order = 10)] public string? CallSid { get; set; }
    [DataMember(Order = 11)] public string? CallbackSource { get; set; }
    [DataMember(Order = 12)] public string? CallStatus { get; set; }
    /// <summary>
    /// SequenceNumber and CallDuration are ints that default to 0, so a missing value reads as
    /// zero.
    /// </summary>
    [DataMember(Order = 13)] public int SequenceNumber { get; set; }
    [DataMember(Order = 14)] public string? To { get; set; }
    [DataMember(Order = 15)] public string? From { get; set; }
    [DataMember(Order = 16)] public string? Direction { get; set; }
    /// <summary>
    /// Kept as the raw string; no date parsing is done here.
    /// </summary>
    [DataMember(Order = 17)] public string? Timestamp { get; set; }
    [DataMember(Order = 18)] public int CallDuration { get; set; }
    [DataMember(Order = 19)] public string? SipResponseCode { get; set; }
    [DataMember(Order = 20)] public string? ErrorMessage { get; set; }
    [DataMember(Order = 21)] public string? ErrorCode { get; set; }
    [DataMember(Order = 22)] public string? TransferLeg { get; set; }
}
