/*
 * Request data for listing users that a call can be forwarded to, with the same member order as
 * the team request.
 */
using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models
{
    [DataContract]
    public class CallForwardUserOptionsQueryRequest
    {
        /// <summary>
        /// Starts as an empty string rather than null when it is not set.
        /// </summary>
        [DataMember(Order = 1)]
        public string SearchTerm { get; set; } = string.Empty;

        [DataMember(Order = 2)]
        public bool IncludeBusyUsers { get; set; }

        [DataMember(Order = 3)]
        public bool IncludeUnavailableUser { get; set; }
    }
}
