/*
 * Body of the token endpoint, carrying a single caller id.
 */
using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models;

[DataContract]
public class TwilioTokenRequest
{
	[DataMember(Order = 1)]
	public string CallerId { get; set; } = string.Empty;
}
