/*
 * Carries TwiML as a plain string. The overridden Error keeps contract order 1 but is left out of
 * JSON.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Twilio.Contract.Models;

[DataContract]
public class TwilioTwimlResponse : GrpcResponse
{
    [JsonIgnore]
    [DataMember(Order = 1)]
    public override GrpcError? Error { get; set; }
    [DataMember(Order = 2)]
    public string Twiml { get; set; } = string.Empty;
}
