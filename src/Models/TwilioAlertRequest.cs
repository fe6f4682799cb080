using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models;

/// <summary>
/// The form fields of Twilio's alert (debugger) webhook; Payload is a JSON string.
/// </summary>
[DataContract]
public class TwilioAlertRequest
{
    [DataMember(Order = 1)] public string? Sid { get; set; }
    [DataMember(Order = 2)] public string? AccountSid { get; set; }
    [DataMember(Order = 3)] public string? ParentAccountSid { get; set; }
    [DataMember(Order = 4)] public string? Timestamp { get; set; }
    [DataMember(Order = 5)] public string? Level { get; set; }
    [DataMember(Order = 6)] public string? PayloadType { get; set; }
    [DataMember(Order = 7)] public string? Payload { get; set; }
}
