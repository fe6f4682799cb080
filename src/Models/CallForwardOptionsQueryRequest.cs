/*
 * Carries a single search term as field 1, defaulting to empty.
 */
using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models
{
    [DataContract]
    public class CallForwardOptionsQueryRequest
    {
        [DataMember(Order = 1)]
        public string SearchTerm { get; set; } = string.Empty;
    }
}
