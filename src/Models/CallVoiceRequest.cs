/*
 * Carries a voice request. It holds tenant scope, both parties by number and id, the call sid,
 * tracking ids, campaign metadata, a conference flag and a target agent id. Unlike the other
 * models it imports no base-model namespaces and has no response type of its own.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace CYVITIX.Twilio.Contract.Models;

[DataContract]
public class CallVoiceRequest
{
    // Scoping
    [DataMember(Order = 1)] public string TenantCode { get; set; } = string.Empty;

    // Call party details
    [DataMember(Order = 2)] public string From { get; set; } = string.Empty;
    [DataMember(Order = 3)] public string To { get; set; } = string.Empty;
    [DataMember(Order = 4)] public string FromId { get; set; } = string.Empty;
    [DataMember(Order = 5)] public string ToId { get; set; } = string.Empty;
    [DataMember(Order = 6)] public string CallSid { get; set; } = string.Empty;

    // Call tracking
    [DataMember(Order = 7)] public string CorrelationToken { get; set; } = string.Empty;
    [DataMember(Order = 8)] public string CallRecordId { get; set; } = string.Empty;
    /// <summary>
    /// Every string defaults to empty rather than null, so an unset id arrives as an empty string.
    /// </summary>
    [DataMember(Order = 9)] public string PreviousCallRecordId { get; set; } = string.Empty;

    // Campaign metadata
    [DataMember(Order = 10)] public string CampaignId { get; set; } = string.Empty;
    [DataMember(Order = 11)] public string CallEventId { get; set; } = string.Empty;
    [DataMember(Order = 12)] public string CallListId { get; set; } = string.Empty;
    [DataMember(Order = 13)] public string AssignedTeamId { get; set; } = string.Empty;

    /// <summary>
    /// IsConference defaults to false, and ToAgentId defaults to an empty string.
    /// </summary>
    [DataMember(Order = 14)] public bool IsConference { get; set; }
    [DataMember(Order = 15)] public string ToAgentId { get; set; } = string.Empty;
}
