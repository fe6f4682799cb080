/*
 * Carries one team id, field 1, for a calls-in-queue lookup.
 */
using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models
{
    [DataContract]
    public class GetCallsInQueueRequest
    {
        [DataMember(Order = 1)]
        public string TeamId { get; set; } = string.Empty;
    }
}
