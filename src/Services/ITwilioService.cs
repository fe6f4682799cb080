/*
 * Declares the Twilio-facing operations as protobuf-net.Grpc code-first contracts, each with an
 * optional CallContext. Token generation and the status, recording and alert callbacks have their
 * own response types. The remaining seven operations all return the TwiML response type.
 */
using ProtoBuf.Grpc;
using System.ServiceModel;
using System.Threading.Tasks;
using CYVITIX.Twilio.Contract.Models;

namespace CYVITIX.Twilio.Contract.Services;

[ServiceContract]
public interface ITwilioService
{
    [OperationContract]
    Task<TwilioTokenResponse> GenerateTokenAsync(TwilioTokenRequest request, CallContext context = default);

    [OperationContract]
    Task<TwilioTwimlResponse> ProcessVoiceAsync(CallVoiceRequest request, CallContext context = default);

    [OperationContract]
    Task<CallStatusCallbackResponse> ProcessCallStatusAsync(CallStatusCallbackRequest request, CallContext context = default);

    [OperationContract]
    Task<CallRecordingStatusResponse> ProcessRecordingStatusAsync(CallRecordingStatusRequest request, CallContext context = default);

    /// <summary>
    /// The hold, hold-music and hold-dequeued operations all take the same hold-music request, and
    /// the two hold-resume operations share the hold-resume request. Within each group, only the
    /// method invoked tells the calls apart.
    /// </summary>
    [OperationContract]
    Task<TwilioTwimlResponse> GetHoldTwimlAsync(GetHoldMusicRequest request, CallContext context = default);

    [OperationContract]
    Task<TwilioTwimlResponse> GetHoldMusicTwimlAsync(GetHoldMusicRequest request, CallContext context = default);

    [OperationContract]
    Task<TwilioTwimlResponse> ProcessHoldDequeuedAsync(GetHoldMusicRequest request, CallContext context = default);

    [OperationContract]
    Task<TwilioTwimlResponse> GetHoldResumeTwimlAsync(HoldResumeRequest request, CallContext context = default);

    [OperationContract]
    Task<TwilioTwimlResponse> ProcessHoldResumeResultAsync(HoldResumeRequest request, CallContext context = default);

    [OperationContract]
    Task<TwilioAlertResponse> ProcessTwilioAlertAsync(TwilioAlertRequest request, CallContext context = default);

    [OperationContract]
    Task<TwilioTwimlResponse> ProcessTransferConsultResultAsync(TransferConsultResultRequest request, CallContext context = default);
}
