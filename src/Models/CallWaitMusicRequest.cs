/*
 * Carries a wait-music request for a queued call: the tenant, team, correlation token and call
 * record, plus the queue's sid, the caller's position and the queue times.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Twilio.Contract.Models;

[DataContract]
public class CallWaitMusicRequest
{
    [DataMember(Order = 1)] public string TenantCode { get; set; } = string.Empty;
    [DataMember(Order = 2)] public string TeamId { get; set; } = string.Empty;
    [DataMember(Order = 3)] public string CorrelationToken { get; set; } = string.Empty;
    [DataMember(Order = 4)] public string CallRecordId { get; set; } = string.Empty;
    /// <summary>
    /// The queue figures are strings, so they pass through as received and any numeric parsing
    /// falls to the consumer.
    /// </summary>
    [DataMember(Order = 5)] public string AvgQueueTime { get; set; } = string.Empty;
    [DataMember(Order = 6)] public string QueuePosition { get; set; } = string.Empty;
    [DataMember(Order = 7)] public string QueueSid { get; set; } = string.Empty;
    [DataMember(Order = 8)] public string QueueTime { get; set; } = string.Empty;
}
