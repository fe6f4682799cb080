/*
 * Declares the Twilio provisioning operations as protobuf-net.Grpc code-first contracts:
 * provisioning a tenant, listing its numbers, setting a number's webhook and transferring a
 * number. Each has its own request and response pair and an optional CallContext for per-call
 * metadata and cancellation.
 */
using ProtoBuf.Grpc;
using System.ServiceModel;
using System.Threading.Tasks;
using CYVITIX.Twilio.Contract.Models;

namespace CYVITIX.Twilio.Contract.Services;

[ServiceContract]
public interface ITwilioProvisioningService
{
    [OperationContract]
    Task<ProvisionTwilioTenantResponse> ProvisionTenantAsync(
        ProvisionTwilioTenantRequest request, CallContext context = default);

    [OperationContract]
    Task<TwilioTenantNumbersResponse> ListTenantNumbersAsync(
        TwilioTenantRequest request, CallContext context = default);

    [OperationContract]
    Task<TwilioNumberResponse> ConfigureNumberWebhookAsync(
        ConfigureTwilioNumberWebhookRequest request, CallContext context = default);

    [OperationContract]
    Task<TwilioNumberTransferResponse> TransferNumberAsync(
        TransferTwilioNumberRequest request, CallContext context = default);
}
