/*
 * Identifies the service for discovery with a fixed ServiceName, a ServiceVersion read once from
 * this assembly, and a settable ServiceUrl.
 */
using CYVITIX.Service.Base.Models.Discovery;

namespace CYVITIX.Twilio.Contract
{
    public class TwilioContract : IServiceContract
    {
        public string ServiceName => "CYVITIX.Twilio";
        public string ServiceVersion { get; } = $"{typeof(TwilioContract).Assembly.GetName().Version}";
        public string ServiceUrl { get; set; } = "https://localhost:5168";
    }
}
