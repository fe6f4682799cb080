/*
 * Describes one call flow assignment to a scope, with its id, scope type and id, enabled flag and
 * optional scope name.
 */
using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models
{
    [DataContract]
    public class CallFlowAssignmentDto
    {
        [DataMember(Order = 1)]
        public string AssignmentId { get; set; } = string.Empty;

        [DataMember(Order = 2)]
        public string ScopeType { get; set; } = string.Empty;

        [DataMember(Order = 3)]
        public string ScopeId { get; set; } = string.Empty;

        /// <summary>
        /// IsRequired makes protobuf-net write Enabled even when it is false. Without it, false is
        /// the default and is skipped, so the reader's true initializer would win.
        /// </summary>
        [DataMember(Order = 4, IsRequired = true)]
        public bool Enabled { get; set; } = true;

        [DataMember(Order = 5)]
        public string? ScopeName { get; set; }
    }
}
