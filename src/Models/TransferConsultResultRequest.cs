/*
 * Carries one call record's dial status for a transfer consult, keyed by tenant code; members
 * serialize in their DataMember order.
 */
using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models;

[DataContract]
public class TransferConsultResultRequest
{
    [DataMember(Order = 1)] public string TenantCode { get; set; } = string.Empty;
    [DataMember(Order = 2)] public string CallRecordId { get; set; } = string.Empty;
    [DataMember(Order = 3)] public string DialCallStatus { get; set; } = string.Empty;
}
