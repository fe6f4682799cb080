// Stand-in for the telephony service "CYVITIX.Twilio": the call-flow state it keeps in memory. Not
// the real service.
using CYVITIX.Twilio.Contract.Models;

namespace TwilioService;

public class FlowState
{
    public string TenantCode { get; set; } = string.Empty;
    /// <summary>The flow without its Draft and Published versions, which Versions holds.</summary>
    public CallFlowDetailDto Detail { get; set; } = new();
    public List<(CallFlowVersionDto Version, CallFlowVersionSummaryDto Summary)> Versions { get; } = [];
}

public class ExecutionState
{
    public string TenantCode { get; set; } = string.Empty;
    public CallFlowExecutionDto Execution { get; set; } = new();
    public CallFlowNodeDto[] Nodes { get; set; } = [];
    public List<CallFlowExecutionStepDto> Steps { get; } = [];
    public bool Connected { get; set; }
}

public class WaitingCall
{
    public string TenantCode { get; set; } = string.Empty;
    public string ExecutionId { get; set; } = string.Empty;
    public CallFlowWaitingItem Item { get; set; } = new();
    public DateTime Since { get; set; } = DateTime.UtcNow;
}

/// <summary>Tenant-owned items are kept with their tenant code and found by it.</summary>
public class Owned<T>(string tenantCode, T item)
{
    public string TenantCode { get; } = tenantCode;
    public T Item { get; set; } = item;
}

public partial class Store
{
    public Dictionary<string, FlowState> Flows { get; } = new();
    public Dictionary<string, Owned<CallFlowScheduleDto>> Schedules { get; } = new();
    public Dictionary<string, Owned<CallFlowMediaDto>> Media { get; } = new();
    public Dictionary<string, Owned<CallFlowQueueDto>> Queues { get; } = new();
    public Dictionary<string, CallFlowStatusDto[]> Statuses { get; } = new(StringComparer.OrdinalIgnoreCase);
    public Dictionary<string, ExecutionState> Executions { get; } = new();
    /// <summary>Waiting calls, longest waiting first.</summary>
    public List<WaitingCall> Waiting { get; } = [];

    public static string Now() => DateTime.UtcNow.ToString("o");

    public static bool SameTenant(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    /// <summary>The tenant's item, or null for an unknown id or another tenant's item.</summary>
    public static T? Find<T>(Dictionary<string, Owned<T>> items, string tenantCode, string? id) where T : class
        => id != null && items.TryGetValue(id, out var owned) && SameTenant(owned.TenantCode, tenantCode) ? owned.Item : null;

    public static IEnumerable<T> OfTenant<T>(Dictionary<string, Owned<T>> items, string tenantCode)
        => items.Values.Where(o => SameTenant(o.TenantCode, tenantCode)).Select(o => o.Item);

    /// <summary>The tenant's flow versions whose nodes name the id, one usage per node.</summary>
    public CallFlowUsageDto[] UsagesOf(string tenantCode, string id)
        => Flows.Values.Where(f => SameTenant(f.TenantCode, tenantCode))
            .SelectMany(f => f.Versions.SelectMany(v => v.Version.Nodes
                .Where(n => n.ConfigJson.Contains(id, StringComparison.Ordinal))
                .Select(n => new CallFlowUsageDto
                {
                    FlowId = f.Detail.FlowId,
                    FlowName = f.Detail.Name,
                    Published = v.Version.Status == "Published",
                    VersionNumber = v.Version.VersionNumber,
                    StepLabel = n.NodeKey
                })))
            .ToArray();
}
