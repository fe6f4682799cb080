// Stand-in for the telephony service "CYVITIX.Twilio": tenant accounts and phone numbers kept in
// memory; no Twilio server is called. Not the real service.
using CYVITIX.Twilio.Contract.Configuration;
using CYVITIX.Twilio.Contract.Models;
using CYVITIX.Twilio.Contract.Services;
using Microsoft.Extensions.Options;
using ProtoBuf.Grpc;

namespace TwilioService;

public class ProvisioningStandInService(Store store, IOptions<TwilioConfiguration> configuration) : ITwilioProvisioningService
{
    private readonly TwilioConfiguration _configuration = configuration.Value;

    /// <summary>Takes what the request already has and creates what is missing, once per tenant.</summary>
    public Task<ProvisionTwilioTenantResponse> ProvisionTenantAsync(ProvisionTwilioTenantRequest request, CallContext context = default)
    {
        if (string.IsNullOrWhiteSpace(request.TenantCode))
            return Task.FromResult(new ProvisionTwilioTenantResponse { Error = Store.Error(400, "A tenant code is required.") });

        var response = new ProvisionTwilioTenantResponse();
        lock (store)
        {
            if (!store.Tenants.TryGetValue(request.TenantCode, out var account))
                store.Tenants[request.TenantCode] = account = new TenantAccount();
            if (account.AccountSid.Length == 0)
            {
                response.SubaccountCreated = request.AccountSid.Length == 0;
                account.AccountSid = response.SubaccountCreated ? Store.NewSid("AC") : request.AccountSid;
                account.AuthToken = response.SubaccountCreated ? Guid.NewGuid().ToString("N") : request.AuthToken;
            }
            if (account.AppSid.Length == 0)
            {
                response.AppCreated = request.AppSid.Length == 0;
                account.AppSid = response.AppCreated ? Store.NewSid("AP") : request.AppSid;
            }
            if (account.ApiKeySid.Length == 0)
            {
                response.ApiKeyCreated = request.ApiKeySid.Length == 0 || !request.HasApiKeySecret;
                account.ApiKeySid = response.ApiKeyCreated ? Store.NewSid("SK") : request.ApiKeySid;
                account.ApiKeySecret = response.ApiKeyCreated ? Guid.NewGuid().ToString("N") : string.Empty;
            }

            response.AccountSid = account.AccountSid;
            response.AuthToken = account.AuthToken;
            response.AppSid = account.AppSid;
            response.ApiKeySid = account.ApiKeySid;
            response.ApiKeySecret = account.ApiKeySecret;
        }

        return Task.FromResult(response);
    }

    public Task<TwilioTenantNumbersResponse> ListTenantNumbersAsync(TwilioTenantRequest request, CallContext context = default)
    {
        lock (store)
        {
            if (!store.Tenants.TryGetValue(request.TenantCode, out var account))
                return Task.FromResult(new TwilioTenantNumbersResponse { Error = NotProvisioned(request.TenantCode) });
            account.Numbers.ForEach(number => number.WebhookStatus = WebhookStatus(number, request.TenantCode));
            return Task.FromResult(new TwilioTenantNumbersResponse { Numbers = account.Numbers.ToList() });
        }
    }

    /// <summary>Points the tenant's number at the inbound voice webhook for that tenant.</summary>
    public Task<TwilioNumberResponse> ConfigureNumberWebhookAsync(ConfigureTwilioNumberWebhookRequest request, CallContext context = default)
    {
        lock (store)
        {
            if (!store.Tenants.TryGetValue(request.TenantCode, out var account))
                return Task.FromResult(new TwilioNumberResponse { Error = NotProvisioned(request.TenantCode) });
            var number = account.Numbers.Find(n => n.Sid == request.PhoneNumberSid);
            if (number == null)
                return Task.FromResult(new TwilioNumberResponse { Error = Store.Error(404, $"The tenant has no number '{request.PhoneNumberSid}'.") });

            number.VoiceUrl = InboundUrl(request.TenantCode);
            number.WebhookStatus = WebhookStatus(number, request.TenantCode);
            return Task.FromResult(new TwilioNumberResponse { Number = number });
        }
    }

    /// <summary>Moves a number of the primary account to the tenant's account.</summary>
    public Task<TwilioNumberTransferResponse> TransferNumberAsync(TransferTwilioNumberRequest request, CallContext context = default)
    {
        lock (store)
        {
            if (!store.Tenants.TryGetValue(request.TenantCode, out var account))
                return Task.FromResult(new TwilioNumberTransferResponse { Error = NotProvisioned(request.TenantCode) });
            var number = store.PrimaryNumbers.Find(n => n.Sid == request.PhoneNumberSid);
            if (number == null)
                return Task.FromResult(new TwilioNumberTransferResponse { Error = Store.Error(404, $"The primary account has no number '{request.PhoneNumberSid}'.") });

            store.PrimaryNumbers.Remove(number);
            account.Numbers.Add(number);
            number.WebhookStatus = WebhookStatus(number, request.TenantCode);
            return Task.FromResult(new TwilioNumberTransferResponse
            {
                Number = number,
                SourceAccountSid = _configuration.PrimaryAccountSid,
                DestinationAccountSid = account.AccountSid,
                WebhookWarning = number.WebhookStatus == TwilioNumberWebhookStatus.RocketPhone
                    ? string.Empty
                    : $"The number's voice webhook is {number.WebhookStatus}; configure it to reach this tenant."
            });
        }
    }

    private string InboundUrl(string tenantCode) => $"{_configuration.ResolveInboundVoiceUrl()}?tenantCode={Uri.EscapeDataString(tenantCode)}";

    /// <summary>
    /// This tenant's inbound webhook, another tenant's, an older webhook of this gateway, none, or
    /// anything else.
    /// </summary>
    private string WebhookStatus(TwilioNumberDto number, string tenantCode)
    {
        var inbound = _configuration.ResolveInboundVoiceUrl();
        if (string.IsNullOrEmpty(number.VoiceUrl))
            return TwilioNumberWebhookStatus.None;
        if (number.VoiceUrl.Equals(InboundUrl(tenantCode), StringComparison.OrdinalIgnoreCase))
            return TwilioNumberWebhookStatus.RocketPhone;
        if (number.VoiceUrl.StartsWith(inbound + "?", StringComparison.OrdinalIgnoreCase))
            return TwilioNumberWebhookStatus.WrongTenant;
        return number.VoiceUrl.StartsWith(inbound[..inbound.LastIndexOf('/')], StringComparison.OrdinalIgnoreCase)
            ? TwilioNumberWebhookStatus.Legacy
            : TwilioNumberWebhookStatus.Other;
    }

    private static CYVITIX.Service.Base.Models.GrpcError NotProvisioned(string tenantCode)
        => Store.Error(404, $"Tenant '{tenantCode}' is not provisioned.");
}
