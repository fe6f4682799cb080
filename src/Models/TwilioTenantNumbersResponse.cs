/*
 * Lists a tenant's numbers. Numbers starts as an empty list, so an unset response has no entries
 * rather than null, and Error is hidden from JSON.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Twilio.Contract.Models;

[DataContract]
public class TwilioTenantNumbersResponse : GrpcResponse
{
    [JsonIgnore]
    [DataMember(Order = 1)]
    public override GrpcError? Error { get; set; }
    [DataMember(Order = 2)]
    public List<TwilioNumberDto> Numbers { get; set; } = [];
}
