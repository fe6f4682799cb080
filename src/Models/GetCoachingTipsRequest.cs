/*
 * Carries one call record id, field 1, for a coaching tips request.
 */
using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models
{
    [DataContract]
    public class GetCoachingTipsRequest
    {
        [DataMember(Order = 1)]
        public string CallRecordId { get; set; } = string.Empty;
    }
}
