/*
 * Provisioning result: the account, app and key identifiers, the key secret, and three flags for
 * the subaccount, app and key creation. Error overrides the base property with JsonIgnore, so it
 * travels in the contract at order 1 but is left out of JSON output.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Twilio.Contract.Models;

[DataContract]
public class ProvisionTwilioTenantResponse : GrpcResponse
{
    [JsonIgnore]
    [DataMember(Order = 1)]
    public override GrpcError? Error { get; set; }
    [DataMember(Order = 2)]
    public string AccountSid { get; set; } = string.Empty;
    [DataMember(Order = 3)]
    public string AuthToken { get; set; } = string.Empty;
    [DataMember(Order = 4)]
    public string AppSid { get; set; } = string.Empty;
    [DataMember(Order = 5)]
    public string ApiKeySid { get; set; } = string.Empty;
    [DataMember(Order = 6)]
    public string ApiKeySecret { get; set; } = string.Empty;
    [DataMember(Order = 7)]
    public bool SubaccountCreated { get; set; }
    [DataMember(Order = 8)]
    public bool AppCreated { get; set; }
    [DataMember(Order = 9)]
    public bool ApiKeyCreated { get; set; }
}
