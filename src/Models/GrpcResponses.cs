/*
 * Three response wrappers built on GrpcResponse share one layout. The overridden Error is field 1,
 * and the result is field 2, held as a string, a bool or JSON text.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Twilio.Contract.Models
{
    [DataContract]
    public class CallCentreStringResponse : GrpcResponse
    {
        /// <summary>
        /// JsonIgnore drops Error from JSON output, while DataMember keeps it on the gRPC wire.
        /// JSON readers therefore see only the value.
        /// </summary>
        [JsonIgnore]
        [DataMember(Order = 1)]
        public override GrpcError Error { get; set; }

        [DataMember(Order = 2)]
        public string Value { get; set; } = string.Empty;
    }

    [DataContract]
    public class CallCentreBoolResponse : GrpcResponse
    {
        [JsonIgnore]
        [DataMember(Order = 1)]
        public override GrpcError Error { get; set; }

        [DataMember(Order = 2)]
        public bool Value { get; set; }
    }

    [DataContract]
    public class CallCentrePayloadResponse : GrpcResponse
    {
        [JsonIgnore]
        [DataMember(Order = 1)]
        public override GrpcError Error { get; set; }

        /// <summary>JSON-serialized payload for object-returning call centre endpoints.</summary>
        [DataMember(Order = 2)]
        public string PayloadJson { get; set; } = string.Empty;
    }
}
