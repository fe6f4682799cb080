/*
 * Token and region id returned by GenerateTokenAsync. Error is excluded from JSON by JsonIgnore
 * but kept in the data contract at order 1.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Twilio.Contract.Models;

[DataContract]
public class TwilioTokenResponse : GrpcResponse
{
    [JsonIgnore]
    [DataMember(Order = 1)]
    public override GrpcError? Error { get; set; }
    [DataMember(Order = 2)]
    public string Token { get; set; } = string.Empty;
    [DataMember(Order = 3)]
    public string RegionId { get; set; } = string.Empty;
}
