// Stand-in for the maker's base library (CYVITIX.Service.Base), not the real one.
namespace CYVITIX.Service.Base.Models.Discovery;

/// <summary>Names a service that discovery can find.</summary>
public interface IServiceContract
{
    string ServiceName { get; }
    string ServiceVersion { get; }
    string ServiceUrl { get; set; }
}
