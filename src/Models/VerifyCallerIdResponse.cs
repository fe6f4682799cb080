/*
 * Returns a phone number with its validation code. Error is hidden from JSON output but is still
 * serialized through the data contract at order 1.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Twilio.Contract.Models;

[DataContract]
public class VerifyCallerIdResponse : GrpcResponse
{
    [JsonIgnore]
    [DataMember(Order = 1)]
    public override GrpcError? Error { get; set; }
    [DataMember(Order = 2)]
    public string PhoneNumber { get; set; } = string.Empty;
    [DataMember(Order = 3)]
    public string ValidationCode { get; set; } = string.Empty;
}
