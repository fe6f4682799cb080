using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models;

/// <summary>
/// Names the number, by SID, to move from the primary account to the tenant's account.
/// </summary>
[DataContract]
public class TransferTwilioNumberRequest
{
    [DataMember(Order = 1)]
    public string TenantCode { get; set; } = string.Empty;
    [DataMember(Order = 2)]
    public string PhoneNumberSid { get; set; } = string.Empty;
}
