/*
 * Describes one call flow node: its key, its type and its JSON config, plus optional keys named
 * for next, true, false and holiday.
 */
using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models
{
    [DataContract]
    public class CallFlowNodeDto
    {
        [DataMember(Order = 1)]
        public string NodeKey { get; set; } = string.Empty;

        [DataMember(Order = 2)]
        public string NodeType { get; set; } = string.Empty;

        /// <summary>JSON config; use "{}" when empty.</summary>
        [DataMember(Order = 3)]
        public string ConfigJson { get; set; } = "{}";

        /// <summary>
        /// These four keys have no initializer, so a key left off the wire reads back as null
        /// rather than as an empty string.
        /// </summary>
        [DataMember(Order = 4)]
        public string? NextNodeKey { get; set; }

        [DataMember(Order = 5)]
        public string? TrueNodeKey { get; set; }

        [DataMember(Order = 6)]
        public string? FalseNodeKey { get; set; }

        [DataMember(Order = 7)]
        public string? HolidayNodeKey { get; set; }
    }
}
