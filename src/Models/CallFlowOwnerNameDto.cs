/*
 * Pairs a kind and an id with a display name as three ordered string fields, each defaulting to
 * empty when absent.
 */
using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models
{
    [DataContract]
    public class CallFlowOwnerNameDto
    {
        [DataMember(Order = 1)]
        public string Kind { get; set; } = string.Empty;

        [DataMember(Order = 2)]
        public string Id { get; set; } = string.Empty;

        [DataMember(Order = 3)]
        public string Name { get; set; } = string.Empty;
    }
}
