// Stand-in for the telephony service "CYVITIX.Twilio": the state it keeps in memory. Not the real service.
using System.Text.Json;
using CYVITIX.Service.Base.Controllers;
using CYVITIX.Service.Base.Models;
using CYVITIX.Twilio.Contract.Models;
using Microsoft.Extensions.Options;
using ProtoBuf.Grpc;

namespace TwilioService;

/// <summary>Settings of the stand-in itself, under "StandIn".</summary>
public class StandInSettings
{
    /// <summary>The API key that signs tokens for tenants that were not provisioned.</summary>
    public string ApiKeySid { get; set; } = string.Empty;
    public string ApiKeySecret { get; set; } = string.Empty;
    /// <summary>The numbers of the primary account, which TransferNumberAsync moves to tenants.</summary>
    public List<TwilioNumberDto> PrimaryNumbers { get; set; } = [];
    /// <summary>The users and teams a call can be forwarded to.</summary>
    public List<DirectoryEntry> Directory { get; set; } = [];
    /// <summary>The media policies that GetMediaPoliciesAsync lists.</summary>
    public List<CallFlowMediaPolicyDto> MediaPolicies { get; set; } = [];
}

public class DirectoryEntry
{
    public string Kind { get; set; } = string.Empty;
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
}

public class CallRecord
{
    public string CallRecordId { get; set; } = string.Empty;
    public string TenantCode { get; set; } = string.Empty;
    public string UserId { get; set; } = string.Empty;
    public string From { get; set; } = string.Empty;
    public string To { get; set; } = string.Empty;
    public string CallSid { get; set; } = string.Empty;
    public string Status { get; set; } = "initiated";
    public string AssignedTeamId { get; set; } = string.Empty;
    public string? ContactDetailsJson { get; set; }
    public string? RecordingSid { get; set; }
    public string? RecordingUrl { get; set; }
    public string? CallOutcome { get; set; }
    public string? NoteJson { get; set; }
    public int CallDuration { get; set; }
    public ForwardState? Forward { get; set; }
}

public class ForwardState
{
    /// <summary>"user", "team" or "number", with the user id, team id or phone number in Target.</summary>
    public string Kind { get; set; } = string.Empty;
    public string Target { get; set; } = string.Empty;
    public string TransferType { get; set; } = string.Empty;
    public string Status { get; set; } = "pending";
}

public class TenantAccount
{
    public string AccountSid { get; set; } = string.Empty;
    public string AuthToken { get; set; } = string.Empty;
    public string AppSid { get; set; } = string.Empty;
    public string ApiKeySid { get; set; } = string.Empty;
    public string ApiKeySecret { get; set; } = string.Empty;
    public List<TwilioNumberDto> Numbers { get; } = [];
}

/// <summary>
/// Everything the stand-in knows, shared by its services; callers lock it while they read or change it.
/// </summary>
public partial class Store
{
    public Store(IOptions<StandInSettings> settings)
    {
        PrimaryNumbers = settings.Value.PrimaryNumbers;
    }

    public Dictionary<string, CallRecord> Calls { get; } = new();
    public Dictionary<string, TenantAccount> Tenants { get; } = new(StringComparer.OrdinalIgnoreCase);
    public List<TwilioAlertRequest> Alerts { get; } = [];
    public List<TwilioNumberDto> PrimaryNumbers { get; }

    /// <summary>The tenant's call record, or null for an unknown id or another tenant's call.</summary>
    public CallRecord? FindCall(string? tenantCode, string? callRecordId)
        => callRecordId != null && Calls.TryGetValue(callRecordId, out var call)
           && SameTenant(call.TenantCode, tenantCode ?? string.Empty)
            ? call
            : null;

    public static string NewSid(string prefix) => prefix + Guid.NewGuid().ToString("N");

    public static string? Tenant(CallContext context) => context.RequestHeaders?.GetValue(ApiController.TenantHeader);

    public static string? User(CallContext context) => context.RequestHeaders?.GetValue(ApiController.UserHeader);

    public static GrpcError Error(int status, string message) => new() { Status = status, Message = message };

    public static GrpcError UnknownCall(string? callRecordId) => Error(404, $"Unknown call record '{callRecordId}'.");

    public static string Json(object value) => JsonSerializer.Serialize(value, JsonSerializerOptions.Web);
}
