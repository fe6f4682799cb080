/*
 * Shares a call record with users. The contract request lists a record id and user ids, and the
 * body class holds only the ids. CallDetailsPayloadResponse returns JSON text after an Error
 * field.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Twilio.Contract.Models
{
    [DataContract]
    public class ShareCallRecordRequest
    {
        [DataMember(Order = 1)]
        public string CallRecordId { get; set; } = string.Empty;

        /// <summary>
        /// Starts as an empty list, so an absent field reads back as empty. protobuf-net adds the
        /// received ids to this existing list.
        /// </summary>
        [DataMember(Order = 2)]
        public List<string> UserIds { get; set; } = new List<string>();
    }

    public class ShareCallRecordBodyRequest
    {
        public List<string> UserIds { get; set; } = new List<string>();
    }

    [DataContract]
    public class CallDetailsPayloadResponse : GrpcResponse
    {
        [JsonIgnore]
        [DataMember(Order = 1)]
        public override GrpcError Error { get; set; }

        /// <summary>JSON-serialized payload (CallDetailsPayload, shares envelope, etc.).</summary>
        [DataMember(Order = 2)]
        public string PayloadJson { get; set; } = string.Empty;
    }
}
