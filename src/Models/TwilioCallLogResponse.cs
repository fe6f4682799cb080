/*
 * Holds one call's parties, status, start and end times and duration as a gRPC response. Error
 * travels as wire field 1 but is left out whenever System.Text.Json writes the response as JSON.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Twilio.Contract.Models;

/// <summary>
/// The Twilio side's record of one call, looked up by CallSid.
/// </summary>
[DataContract]
public class TwilioCallLogResponse : GrpcResponse
{
    [JsonIgnore]
    [DataMember(Order = 1)]
    public override GrpcError? Error { get; set; }

    [DataMember(Order = 2)] public string CallSid { get; set; } = string.Empty;
    [DataMember(Order = 3)] public string? From { get; set; }
    [DataMember(Order = 4)] public string? To { get; set; }
    [DataMember(Order = 5)] public string Status { get; set; } = string.Empty;
    /// <summary>
    /// The times are plain strings, so their format is whatever the sender writes; From, To,
    /// StartTime and EndTime may be null.
    /// </summary>
    [DataMember(Order = 6)] public string? StartTime { get; set; }
    [DataMember(Order = 7)] public string? EndTime { get; set; }
    [DataMember(Order = 8)] public int Duration { get; set; }
}
