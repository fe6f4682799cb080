/*
 * Names only the tenant, by code, that a request acts on.
 */
using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models;

[DataContract]
public class TwilioTenantRequest
{
    [DataMember(Order = 1)]
    public string TenantCode { get; set; } = string.Empty;
}
