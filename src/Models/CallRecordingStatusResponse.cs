/*
 * Acknowledges a recording-status callback with the shared Error at Order 1, kept out of JSON
 * output, and a Success flag at Order 2.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Twilio.Contract.Models;

[DataContract]
public class CallRecordingStatusResponse : GrpcResponse
{
    [JsonIgnore]
    [DataMember(Order = 1)]
    public override GrpcError? Error { get; set; }

    [DataMember(Order = 2)] public bool Success { get; set; }
}
