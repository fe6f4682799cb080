using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models;

/// <summary>
/// Shared by the hold, hold music and dequeued callbacks; QueueResult and WebhookBaseUrl are set
/// only for the dequeued callback.
/// </summary>
[DataContract]
public class GetHoldMusicRequest
{
    [DataMember(Order = 1)] public string TenantCode { get; set; } = string.Empty;
    [DataMember(Order = 2)] public string CallRecordId { get; set; } = string.Empty;
    [DataMember(Order = 3)] public string QueueResult { get; set; } = string.Empty;
    [DataMember(Order = 4)] public string WebhookBaseUrl { get; set; } = string.Empty;
}
