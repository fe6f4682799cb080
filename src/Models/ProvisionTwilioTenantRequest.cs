/*
 * Tenant provisioning input. DataMember orders fix each field's wire position, so they must stay
 * stable, and unset strings default to empty.
 */
using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models;

[DataContract]
public class ProvisionTwilioTenantRequest
{
    [DataMember(Order = 1)]
    public string TenantCode { get; set; } = string.Empty;
    [DataMember(Order = 2)]
    public string AccountSid { get; set; } = string.Empty;
    [DataMember(Order = 3)]
    public string AuthToken { get; set; } = string.Empty;
    [DataMember(Order = 4)]
    public string AppSid { get; set; } = string.Empty;
    [DataMember(Order = 5)]
    public string ApiKeySid { get; set; } = string.Empty;
    /// <summary>
    /// Only a flag is sent here. The secret value itself appears as ApiKeySecret in the response.
    /// </summary>
    [DataMember(Order = 6)]
    public bool HasApiKeySecret { get; set; }
}
