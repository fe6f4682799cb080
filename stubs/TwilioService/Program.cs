// Stand-in for the telephony service "CYVITIX.Twilio": it serves the library's gRPC contracts from
// memory and calls no Twilio server. Not the real service.
using CYVITIX.Twilio.Contract.Configuration;
using ProtoBuf.Grpc.Server;

namespace TwilioService;

public class Program
{
    public static void Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Services.AddCodeFirstGrpc();
        builder.Services.Configure<TwilioConfiguration>(builder.Configuration.GetSection("Twilio"));
        builder.Services.Configure<StandInSettings>(builder.Configuration.GetSection("StandIn"));
        builder.Services.AddSingleton<Store>();

        var app = builder.Build();
        app.MapGrpcService<TwilioStandInService>();
        app.MapGrpcService<CallCentreStandInService>();
        app.MapGrpcService<ProvisioningStandInService>();
        app.MapGrpcService<CallFlowAdminStandInService>();
        app.MapGrpcService<CallFlowStandInService>();
        app.Run();
    }
}
