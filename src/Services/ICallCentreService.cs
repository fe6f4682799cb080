/*
 * Declares the call-centre gRPC operations as protobuf-net.Grpc code-first contracts. The
 * ServiceContract and OperationContract attributes mark the interface and each method for the
 * service binder. Every method takes one request message plus an optional CallContext, which
 * carries per-call metadata and cancellation rather than serialized data. Hangup, hold and resume
 * answer with the bool response, and the other nine operations answer with the payload response.
 * Six operations share the call-record-id request, so they are told apart only by which method is
 * invoked.
 */
using ProtoBuf.Grpc;
using System.ServiceModel;
using System.Threading.Tasks;
using CYVITIX.Twilio.Contract.Models;

namespace CYVITIX.Twilio.Contract.Services
{
    [ServiceContract]
    public interface ICallCentreService
    {
        [OperationContract]
        Task<CallCentrePayloadResponse> InitiateCallAsync(CallInitiateRequest request, CallContext context = default);

        [OperationContract]
        Task<CallCentrePayloadResponse> AssignRemoteObjectAsync(AssignRemoteObjectRequest request, CallContext context = default);

        [OperationContract]
        Task<CallCentreBoolResponse> HangupCallAsync(CallRecordIdRequest request, CallContext context = default);

        [OperationContract]
        Task<CallCentreBoolResponse> HoldCallAsync(CallRecordIdRequest request, CallContext context = default);

        [OperationContract]
        Task<CallCentreBoolResponse> ResumeCallAsync(CallRecordIdRequest request, CallContext context = default);

        [OperationContract]
        Task<CallCentrePayloadResponse> ForwardCallAsync(CallForwardRequest request, CallContext context = default);

        [OperationContract]
        Task<CallCentrePayloadResponse> GetCallForwardOptionsAsync(CallForwardOptionsQueryRequest request, CallContext context = default);

        /// <summary>
        /// Completing, merging and cancelling a forward each carry only the call-record id, unlike
        /// ForwardCallAsync with its dedicated forward request. The request itself therefore names
        /// no forward target or option.
        /// </summary>
        [OperationContract]
        Task<CallCentrePayloadResponse> CompleteForwardAsync(CallRecordIdRequest request, CallContext context = default);

        [OperationContract]
        Task<CallCentrePayloadResponse> MergeForwardAsync(CallRecordIdRequest request, CallContext context = default);

        [OperationContract]
        Task<CallCentrePayloadResponse> CancelForwardAsync(CallRecordIdRequest request, CallContext context = default);

        [OperationContract]
        Task<CallCentrePayloadResponse> GetCallsInQueueAsync(GetCallsInQueueRequest request, CallContext context = default);

        [OperationContract]
        Task<CallCentrePayloadResponse> FinalizeCallRecordAsync(CallFinalizeRequest request, CallContext context = default);
    }
}
