/*
 * Carries a conference status callback. Scoping fields come first at Orders 1 to 8: user, remote
 * id, call type, call record, hold flag, forward-chain reference, tenant and correlation token.
 * The nullable Twilio callback payload follows at Orders 9 to 14.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Twilio.Contract.Models;

[DataContract]
public class ConferenceCallStatusCallbackRequest
{
    // Scoping
    [DataMember(Order = 1)] public string UserId { get; set; } = string.Empty;
    [DataMember(Order = 2)] public string CallRemoteId { get; set; } = string.Empty;
    [DataMember(Order = 3)] public string CallType { get; set; } = string.Empty;
    [DataMember(Order = 4)] public string CallRecordId { get; set; } = string.Empty;
    /// <summary>
    /// Defaults to false, so a callback that omits this value reads as not on hold.
    /// </summary>
    [DataMember(Order = 5)] public bool CallWasOnHold { get; set; }
    [DataMember(Order = 6)] public string CallForwardChainReference { get; set; } = string.Empty;
    [DataMember(Order = 7)] public string TenantCode { get; set; } = string.Empty;
    [DataMember(Order = 8)] public string CorrelationToken { get; set; } = string.Empty;

    // Twilio callback payload
    [DataMember(Order = 9)] public string? AccountSid { get; set; }
    [DataMember(Order = 10)] public string? ConferenceSid { get; set; }
    [DataMember(Order = 11)] public string? FriendlyName { get; set; }
    [DataMember(Order = 12)] public string? StatusCallbackEvent { get; set; }
    [DataMember(Order = 13)] public string? CallSid { get; set; }
    /// <summary>
    /// The event name and timestamp stay raw nullable strings, with no parsing in this contract.
    /// </summary>
    [DataMember(Order = 14)] public string? Timestamp { get; set; }
}
