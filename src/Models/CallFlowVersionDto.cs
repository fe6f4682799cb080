/*
 * Describes one call flow version: its id, number and status, an optional entry node key, and its
 * nodes.
 */
using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models
{
    [DataContract]
    public class CallFlowVersionDto
    {
        [DataMember(Order = 1)]
        public string VersionId { get; set; } = string.Empty;

        [DataMember(Order = 2)]
        public int VersionNumber { get; set; }

        [DataMember(Order = 3)]
        public string Status { get; set; } = string.Empty;

        [DataMember(Order = 4)]
        public string? EntryNodeKey { get; set; }

        /// <summary>
        /// Starts as an empty array, so a version sent without nodes reads back as empty, not null.
        /// </summary>
        [DataMember(Order = 5)]
        public CallFlowNodeDto[] Nodes { get; set; } = System.Array.Empty<CallFlowNodeDto>();
    }
}
