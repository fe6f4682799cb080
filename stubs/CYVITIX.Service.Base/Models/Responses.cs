// Stand-in for the maker's base library (CYVITIX.Service.Base), not the real one.
namespace CYVITIX.Service.Base.Models.Responses;

/// <summary>
/// Base of every gRPC response; each response overrides Error with its own wire attributes.
/// </summary>
public class GrpcResponse
{
    public virtual GrpcError? Error { get; set; }
}

/// <summary>
/// The HTTP answer of a controller: a status code, a message and, in ObjectResponse, the data.
/// </summary>
public class BaseResponse
{
    public int StatusCode { get; set; } = 200;
    public string? Message { get; set; }
}

public class ObjectResponse<T> : BaseResponse
{
    public ObjectResponse(T data)
    {
        Data = data;
    }

    public T Data { get; }
}

public class ServiceNotAvaliableResponse : BaseResponse
{
    public ServiceNotAvaliableResponse(string serviceName)
    {
        StatusCode = 503;
        Message = $"Service {serviceName} is not available.";
    }
}
