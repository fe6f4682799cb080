/*
 * Answers with a success flag; Error travels as wire field 1 but is left out whenever
 * System.Text.Json writes the response.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Twilio.Contract.Models;

[DataContract]
public class TwilioAlertResponse : GrpcResponse
{
    [JsonIgnore]
    [DataMember(Order = 1)]
    public override GrpcError? Error { get; set; }

    [DataMember(Order = 2)] public bool Success { get; set; }
}
