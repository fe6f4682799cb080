/*
 * Carries a number together with source and destination account sids and a webhook warning text.
 * Number may be null, the strings default to empty, and Error is excluded from JSON.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Twilio.Contract.Models;

[DataContract]
public class TwilioNumberTransferResponse : GrpcResponse
{
    [JsonIgnore]
    [DataMember(Order = 1)]
    public override GrpcError? Error { get; set; }
    [DataMember(Order = 2)]
    public TwilioNumberDto? Number { get; set; }
    [DataMember(Order = 3)]
    public string SourceAccountSid { get; set; } = string.Empty;
    [DataMember(Order = 4)]
    public string DestinationAccountSid { get; set; } = string.Empty;
    [DataMember(Order = 5)]
    public string WebhookWarning { get; set; } = string.Empty;
}
