/*
 * Adds FlowId as field 3 to the tenant base. It nests three subtypes of its own under tags 100 to
 * 102, which sit in this message's own tag scope.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace CYVITIX.Twilio.Contract.Models
{
    [DataContract]
    [ProtoInclude(100, typeof(CallFlowAssignRequest))]
    [ProtoInclude(101, typeof(CallFlowEnabledRequest))]
    [ProtoInclude(102, typeof(CallFlowVersionRequest))]
    public class CallFlowIdRequest : CallFlowAdminTenantRequest
    {
        [DataMember(Order = 3)]
        public string FlowId { get; set; } = string.Empty;
    }
}
