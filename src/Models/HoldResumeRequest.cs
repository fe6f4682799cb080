using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models;

/// <summary>
/// Tenant and call record come from the query string; the dial result, call SID and base URL are
/// set by the controller.
/// </summary>
[DataContract]
public class HoldResumeRequest
{
    [DataMember(Order = 1)] public string TenantCode { get; set; } = string.Empty;
    [DataMember(Order = 2)] public string CallRecordId { get; set; } = string.Empty;
    [DataMember(Order = 3)] public string DialCallStatus { get; set; } = string.Empty;
    [DataMember(Order = 4)] public string CallSid { get; set; } = string.Empty;
    [DataMember(Order = 5)] public string WebhookBaseUrl { get; set; } = string.Empty;
}
