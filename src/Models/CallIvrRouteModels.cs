/*
 * Defines the request and response for resolving an inbound call's IVR route. The request carries
 * the tenant, both numbers, the call sid and a route code. The response returns a numeric route
 * type, a team id, a hunt-group flag, and auto-attendant audio and message.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Twilio.Contract.Models;

[DataContract]
public class CallIvrRouteRequest
{
    [DataMember(Order = 1)] public string TenantCode { get; set; } = string.Empty;
    [DataMember(Order = 2)] public string From { get; set; } = string.Empty;
    [DataMember(Order = 3)] public string To { get; set; } = string.Empty;
    [DataMember(Order = 4)] public string CallSid { get; set; } = string.Empty;
    [DataMember(Order = 5)] public string RouteCode { get; set; } = string.Empty;
}

[DataContract]
public class CallIvrRouteResponse : GrpcResponse
{
    [JsonIgnore]
    [DataMember(Order = 1)]
    public override GrpcError? Error { get; set; }

    /// <summary>
    /// A bare int whose meaning is set by whatever fills the response; an unset value reads as 0.
    /// </summary>
    [DataMember(Order = 2)] public int CallRouteType { get; set; }
    [DataMember(Order = 3)] public bool IsTeamHuntGroupEnabled { get; set; }
    [DataMember(Order = 4)] public string TeamAutoAttendantAudioUrl { get; set; } = string.Empty;
    [DataMember(Order = 5)] public string TeamAutoAttendantMessage { get; set; } = string.Empty;
    [DataMember(Order = 6)] public string TeamId { get; set; } = string.Empty;
}
