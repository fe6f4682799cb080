/*
 * Base request for call flow admin calls, holding the tenant code and an optional user id as
 * fields 1 and 2. protobuf-net's ProtoInclude tags 100 to 111 let each listed subtype travel as
 * this base message, with the subtype's own fields nested under its tag.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace CYVITIX.Twilio.Contract.Models
{
    /// <summary>
    /// Each ProtoInclude tag must stay unique and fixed, and must not clash with the base field
    /// numbers. Renumbering a tag breaks decoding of that subtype for peers built against the old
    /// numbers.
    /// </summary>
    [DataContract]
    [ProtoInclude(100, typeof(CallFlowIdRequest))]
    [ProtoInclude(101, typeof(CallFlowDraftRequest))]
    [ProtoInclude(102, typeof(CallFlowScheduleSaveRequest))]
    [ProtoInclude(103, typeof(CallFlowScheduleIdRequest))]
    [ProtoInclude(104, typeof(CallFlowMediaSaveRequest))]
    [ProtoInclude(105, typeof(CallFlowMediaIdRequest))]
    [ProtoInclude(106, typeof(CallFlowStatusesSaveRequest))]
    [ProtoInclude(107, typeof(CallFlowQueueSaveRequest))]
    [ProtoInclude(108, typeof(CallFlowQueueIdRequest))]
    [ProtoInclude(109, typeof(CallFlowExecutionLookupRequest))]
    [ProtoInclude(110, typeof(CallFlowMediaListRequest))]
    [ProtoInclude(111, typeof(CallFlowMediaByPurposeRequest))]
    public class CallFlowAdminTenantRequest
    {
        [DataMember(Order = 1)]
        public string TenantCode { get; set; } = string.Empty;

        /// <summary>Optional portal user for audit fields (gateway JWT enrichment).</summary>
        [DataMember(Order = 2)]
        public string? UserId { get; set; }
    }
}
