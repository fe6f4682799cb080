/*
 * Request data for listing teams that a call can be forwarded to, marked for data-contract
 * serialization with a fixed member order.
 */
using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models
{
    [DataContract]
    public class CallForwardTeamOptionsQueryRequest
    {
        /// <summary>
        /// Starts as an empty string rather than null when the caller never sets it.
        /// </summary>
        [DataMember(Order = 1)]
        public string SearchTerm { get; set; } = string.Empty;

        [DataMember(Order = 2)]
        public bool IncludeBusyTeams { get; set; }

        [DataMember(Order = 3)]
        public bool IncludeUnavailableTeams { get; set; }
    }
}
