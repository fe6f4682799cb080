/*
 * Carries a recording-status callback for one call record. It pairs the tenant, user, team and
 * correlation token with the recording's sid, URL, status, duration, channel count and source.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Twilio.Contract.Models;

[DataContract]
public class CallRecordingStatusRequest
{
    [DataMember(Order = 1)] public string TenantCode { get; set; } = string.Empty;
    [DataMember(Order = 2)] public string CallRecordId { get; set; } = string.Empty;
    [DataMember(Order = 3)] public string UserId { get; set; } = string.Empty;

    [DataMember(Order = 4)] public string TeamId { get; set; } = string.Empty;

    [DataMember(Order = 5)] public string CorrelationToken { get; set; } = string.Empty;

    [DataMember(Order = 6)] public string CallSid { get; set; } = string.Empty;

    [DataMember(Order = 7)] public string RecordingSid { get; set; } = string.Empty;

    [DataMember(Order = 8)] public string RecordingUrl { get; set; } = string.Empty;

    [DataMember(Order = 9)] public string RecordingStatus { get; set; } = string.Empty;

    /// <summary>
    /// An int that defaults to 0 when not set.
    /// </summary>
    [DataMember(Order = 10)] public int RecordingDuration { get; set; }

    /// <summary>
    /// Defaults to 1 rather than 0, so a request that never sets the channel count still reports a
    /// single channel.
    /// </summary>
    [DataMember(Order = 11)] public int RecordingChannels { get; set; } = 1;

    [DataMember(Order = 12)] public string RecordingSource { get; set; } = string.Empty;
}
