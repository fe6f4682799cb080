// Stand-in for the telephony service "CYVITIX.Twilio": runs inbound calls through the tenant's
// published flow, node by node, in memory; no Twilio server is called. Not the real service.
using System.Text.Json;
using CYVITIX.Twilio.Contract.Models;
using CYVITIX.Twilio.Contract.Services;
using ProtoBuf.Grpc;
using Twilio.TwiML;
using Twilio.TwiML.Voice;
using Task = System.Threading.Tasks.Task;

namespace TwilioService;

/// <summary>
/// Node types: "Menu" (or "Gather") asks for a digit, "Queue" puts the caller in the queue that its
/// config's queueId names, "Hangup" ends the call, and any other node says its config's message.
/// </summary>
public class CallFlowStandInService(Store store) : ICallFlowService
{
    /// <summary>Starts an execution of the tenant's published, enabled flow at its entry node.</summary>
    public Task<TwilioTwimlResponse> InboundAsync(CallFlowInboundRequest request, CallContext context = default)
    {
        lock (store)
        {
            var flow = store.Flows.Values.FirstOrDefault(f => Store.SameTenant(f.TenantCode, request.TenantCode) && f.Detail.Enabled && f.Detail.PublishedVersion != null);
            if (flow == null)
                return Twiml(new TwilioTwimlResponse { Error = Store.Error(404, $"Tenant '{request.TenantCode}' has no published, enabled flow.") });

            var version = flow.Versions.Select(v => v.Version).Single(v => v.VersionNumber == flow.Detail.PublishedVersion);
            var execution = new ExecutionState
            {
                TenantCode = request.TenantCode,
                Nodes = version.Nodes,
                Execution = new CallFlowExecutionDto
                {
                    ExecutionId = Guid.NewGuid().ToString("N"),
                    CallLogId = Guid.NewGuid().ToString("N"),
                    CallSid = request.CallSid,
                    FlowId = flow.Detail.FlowId,
                    FlowVersionId = version.VersionId,
                    Status = "Running",
                    FromNumber = request.From,
                    ToNumber = request.To,
                    StartedAt = Store.Now()
                }
            };
            store.Executions[execution.Execution.ExecutionId] = execution;
            return Twiml(new TwilioTwimlResponse { Twiml = Enter(execution, version.EntryNodeKey, request.BaseUrl) });
        }
    }

    public Task<TwilioTwimlResponse> ResumeAsync(CallFlowResumeRequest request, CallContext context = default)
        => OnExecution(request.ExecutionId, execution => Advance(execution, request.NodeKey ?? execution.Execution.CurrentNodeKey, request.Outcome, request.BaseUrl));

    /// <summary>The caller has left the queue; the flow goes on from the queue node by the outcome.</summary>
    public Task<TwilioTwimlResponse> QueueEventAsync(CallFlowQueueEventRequest request, CallContext context = default)
        => OnExecution(request.ExecutionId, execution =>
        {
            store.Waiting.RemoveAll(w => w.ExecutionId == execution.Execution.ExecutionId);
            return Advance(execution, execution.Execution.CurrentNodeKey, request.Outcome, request.BaseUrl);
        });

    /// <summary>Connects the waiting caller to the agent's softphone.</summary>
    public Task<TwilioTwimlResponse> AgentConnectAsync(CallFlowAgentConnectRequest request, CallContext context = default)
        => OnExecution(request.ExecutionId, execution =>
        {
            store.Waiting.RemoveAll(w => w.ExecutionId == execution.Execution.ExecutionId);
            execution.Connected = true;
            var dial = new Dial();
            dial.Client(request.UserId);
            var twiml = new VoiceResponse().Append(dial).ToString();
            execution.Steps.Add(new CallFlowExecutionStepDto
            {
                StepId = Guid.NewGuid().ToString("N"), NodeKey = execution.Execution.CurrentNodeKey ?? string.Empty, NodeType = "AgentConnect",
                Result = request.UserId, StartedAt = Store.Now(), CompletedAt = Store.Now(), Twiml = twiml
            });
            return twiml;
        });

    /// <summary>Hands the tenant's longest-waiting call to the agent.</summary>
    public Task<CallFlowConnectResponse> ConnectNextAsync(CallFlowConnectNextRequest request, CallContext context = default)
    {
        lock (store)
        {
            var next = store.Waiting.FirstOrDefault(w => Store.SameTenant(w.TenantCode, request.TenantCode));
            if (next == null)
                return Task.FromResult(new CallFlowConnectResponse { Connected = false });
            store.Waiting.Remove(next);
            store.Executions[next.ExecutionId].Connected = true;
            return Task.FromResult(new CallFlowConnectResponse { Connected = true, CallLogId = next.Item.CallLogId, QueueId = next.Item.QueueId });
        }
    }

    public Task<CallFlowWaitingResponse> GetWaitingAsync(CallFlowWaitingRequest request, CallContext context = default)
    {
        lock (store)
            return Task.FromResult(new CallFlowWaitingResponse { Items = WaitingOf(request.TenantCode) });
    }

    public Task<CallFlowLiveResponse> GetLiveAsync(CallFlowLiveRequest request, CallContext context = default)
    {
        lock (store)
        {
            var executions = store.Executions.Values.Where(e => Store.SameTenant(e.TenantCode, request.TenantCode)).ToList();
            var waiting = WaitingOf(request.TenantCode);
            return Task.FromResult(new CallFlowLiveResponse
            {
                Running = executions.Count(e => e.Execution.Status == "Running"),
                Queued = waiting.Length,
                Offered = executions.Count(e => e.Steps.Any(s => s.NodeType.Equals("Queue", StringComparison.OrdinalIgnoreCase))),
                MadeInbound = executions.Count,
                InboundAnswered = executions.Count(e => e.Connected),
                InboundMissed = executions.Count(e => e.Execution.Status == "Completed" && !e.Connected),
                AgentsAvailable = Store.OfTenant(store.Queues, request.TenantCode).SelectMany(q => q.Agents).Where(a => a.IsActive).Select(a => a.UserId).Distinct().Count(),
                QueuedCalls = waiting
            });
        }
    }

    private CallFlowWaitingItem[] WaitingOf(string tenantCode)
        => store.Waiting.Where(w => Store.SameTenant(w.TenantCode, tenantCode))
            .Select(w =>
            {
                w.Item.WaitSeconds = (int)(DateTime.UtcNow - w.Since).TotalSeconds;
                return w.Item;
            })
            .ToArray();

    /// <summary>
    /// Closes the node's step with the outcome and follows its edge: True or False where the node
    /// has them ("true" or "1" counts as True), else Next.
    /// </summary>
    private string Advance(ExecutionState execution, string? nodeKey, string? outcome, string baseUrl)
    {
        var node = execution.Nodes.FirstOrDefault(n => n.NodeKey == nodeKey);
        var step = execution.Steps.LastOrDefault(s => s.NodeKey == nodeKey && s.CompletedAt == null);
        if (step != null)
        {
            step.Result = outcome;
            step.CompletedAt = Store.Now();
        }

        var isTrue = outcome != null && (outcome.Equals("true", StringComparison.OrdinalIgnoreCase) || outcome == "1");
        var next = node == null ? null
            : node.TrueNodeKey != null || node.FalseNodeKey != null ? (isTrue ? node.TrueNodeKey : node.FalseNodeKey)
            : node.NextNodeKey;
        return Enter(execution, next, baseUrl);
    }

    /// <summary>Answers the node's TwiML and records its step; no node left ends the call.</summary>
    private string Enter(ExecutionState execution, string? nodeKey, string baseUrl)
    {
        var node = execution.Nodes.FirstOrDefault(n => n.NodeKey == nodeKey);
        var id = execution.Execution.ExecutionId;
        execution.Execution.CurrentNodeKey = node?.NodeKey;
        if (node == null || node.NodeType.Equals("Hangup", StringComparison.OrdinalIgnoreCase))
        {
            execution.Execution.Status = "Completed";
            execution.Execution.CompletedAt = Store.Now();
        }

        var config = JsonDocument.Parse(node?.ConfigJson ?? "{}").RootElement;
        var message = config.TryGetProperty("message", out var m) ? m.GetString() ?? string.Empty : string.Empty;
        var resume = $"{baseUrl}/resume?executionId={id}&nodeKey={Uri.EscapeDataString(node?.NodeKey ?? string.Empty)}";
        var response = new VoiceResponse();
        switch (node?.NodeType.ToLowerInvariant())
        {
            case null or "hangup":
                response.Hangup();
                break;
            case "menu" or "gather":
                response.Append(new Gather(numDigits: 1, action: new Uri(resume)).Say(message)).Redirect(new Uri(resume + "&outcome=timeout"));
                break;
            case "queue":
                var queueId = config.TryGetProperty("queueId", out var q) ? q.GetString() ?? string.Empty : string.Empty;
                store.Waiting.Add(new WaitingCall
                {
                    TenantCode = execution.TenantCode,
                    ExecutionId = id,
                    Item = new CallFlowWaitingItem { QueueEntryId = Guid.NewGuid().ToString("N"), CallLogId = execution.Execution.CallLogId, QueueId = queueId }
                });
                response.Enqueue(queueId, action: new Uri($"{baseUrl}/queue-event?executionId={id}"));
                break;
            default:
                response.Say(message).Redirect(new Uri(resume + "&outcome=Next"));
                break;
        }

        if (node != null)
            execution.Steps.Add(new CallFlowExecutionStepDto
            {
                StepId = Guid.NewGuid().ToString("N"), NodeKey = node.NodeKey, NodeType = node.NodeType, StartedAt = Store.Now(),
                CompletedAt = execution.Execution.CompletedAt, Twiml = response.ToString()
            });
        return response.ToString();
    }

    private Task<TwilioTwimlResponse> OnExecution(string executionId, Func<ExecutionState, string> act)
    {
        lock (store)
        {
            return Twiml(store.Executions.TryGetValue(executionId, out var execution)
                ? new TwilioTwimlResponse { Twiml = act(execution) }
                : new TwilioTwimlResponse { Error = Store.Error(404, $"Unknown execution '{executionId}'.") });
        }
    }

    private static Task<TwilioTwimlResponse> Twiml(TwilioTwimlResponse response) => Task.FromResult(response);
}
