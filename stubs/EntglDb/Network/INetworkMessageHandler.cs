// Stands in for the EntglDb network library: a handler for one request message type.
// It also declares, by convention, Task<(IMessage?, int)> HandleAsync(IMessageHandlerContext):
// the response message and its type. The method is found by name and invoked by reflection,
// so each handler may name the tuple elements as it likes.
namespace EntglDb.Network;

public interface INetworkMessageHandler
{
    int MessageType { get; }
}
