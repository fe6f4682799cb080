// Stand-in for the maker's base library (CYVITIX.Service.Base), not the real one.
using System.Runtime.Serialization;

namespace CYVITIX.Service.Base.Models;

/// <summary>
/// The error that travels as field 1 of every gRPC response: an HTTP-style status and a message.
/// </summary>
[DataContract]
public class GrpcError
{
    [DataMember(Order = 1)]
    public int Status { get; set; } = 400;

    [DataMember(Order = 2)]
    public string Message { get; set; } = string.Empty;
}
