/*
 * Pairs a caller id with the phone number to verify. Both default to empty.
 */
using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models;

[DataContract]
public class VerifyCallerIdRequest
{
	[DataMember(Order = 1)]
	public string CallerId { get; set; } = string.Empty;
	[DataMember(Order = 2)]
	public string PhoneNumber { get; set; } = string.Empty;
}
