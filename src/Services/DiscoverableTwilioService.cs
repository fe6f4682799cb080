/*
 * Exposes ITwilioService through the discovery base class. It looks the service up under
 * TwilioContract's fixed service name, which the other Discoverable classes also use, so they
 * differ only in the interface they resolve.
 */
using Microsoft.Extensions.Configuration;
using ServiceRegister;
using System;
using System.Threading;
using System.Threading.Tasks;
using CYVITIX.Service.Base.Services.Discovery;

namespace CYVITIX.Twilio.Contract.Services
{
    [SingletonService]
    public class DiscoverableTwilioService : DiscoverableService<ITwilioService>
    {
        private readonly TwilioContract _contract = new TwilioContract();

        public DiscoverableTwilioService(IServiceProvider services, IConfiguration configuration)
            : base(services, configuration) { }

        public override string ServiceName => _contract.ServiceName;

        /// <summary>
        /// Always passes the contract's name to the base lookup rather than taking one from the
        /// caller.
        /// </summary>
        public override Task<ITwilioService> GetServiceAsync(CancellationToken cancellationToken = default)
        {
            return base.GetServiceAsync(_contract.ServiceName, cancellationToken);
        }
    }
}
