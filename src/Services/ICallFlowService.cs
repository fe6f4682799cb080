/*
 * Declares the runtime call-flow operations as protobuf-net.Grpc code-first contracts, each taking
 * one request and an optional CallContext. Inbound, resume, queue-event and agent-connect calls
 * all answer with the TwiML response type. Connecting the next caller and the waiting and live
 * queries each return their own response type.
 */
using ProtoBuf.Grpc;
using System.ServiceModel;
using System.Threading.Tasks;
using CYVITIX.Twilio.Contract.Models;

namespace CYVITIX.Twilio.Contract.Services;

[ServiceContract]
public interface ICallFlowService
{
    [OperationContract]
    Task<TwilioTwimlResponse> InboundAsync(CallFlowInboundRequest request, CallContext context = default);

    [OperationContract]
    Task<TwilioTwimlResponse> ResumeAsync(CallFlowResumeRequest request, CallContext context = default);

    [OperationContract]
    Task<TwilioTwimlResponse> QueueEventAsync(CallFlowQueueEventRequest request, CallContext context = default);

    [OperationContract]
    Task<TwilioTwimlResponse> AgentConnectAsync(CallFlowAgentConnectRequest request, CallContext context = default);

    [OperationContract]
    Task<CallFlowConnectResponse> ConnectNextAsync(CallFlowConnectNextRequest request, CallContext context = default);

    [OperationContract]
    Task<CallFlowWaitingResponse> GetWaitingAsync(CallFlowWaitingRequest request, CallContext context = default);

    [OperationContract]
    Task<CallFlowLiveResponse> GetLiveAsync(CallFlowLiveRequest request, CallContext context = default);
}
