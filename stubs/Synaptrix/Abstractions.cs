// Stands in for the Synaptrix mediator library: request, handler and pipeline contracts.
namespace Synaptrix;

public interface IRequest
{
}

public interface IRequest<out TResponse> : IRequest
{
}

public interface IRequestHandler<in TRequest, TResponse>
    where TRequest : IRequest<TResponse>
{
    ValueTask<TResponse> Handle(TRequest request, CancellationToken cancellationToken);
}

public delegate ValueTask<TResponse> RequestHandlerDelegate<TResponse>(CancellationToken cancellationToken);

public interface IPipelineBehavior<in TRequest, TResponse>
    where TRequest : IRequest<TResponse>
{
    ValueTask<TResponse> Handle(TRequest request, RequestHandlerDelegate<TResponse> next, CancellationToken cancellationToken);
}

public interface ISender
{
    ValueTask<TResponse> Send<TResponse>(IRequest<TResponse> request, CancellationToken cancellationToken = default);

    ValueTask<object?> Send(object request, CancellationToken cancellationToken = default);
}

public interface IMediator : ISender
{
}

public interface INotification
{
}

public interface IStreamRequest<out TResponse>
{
}

public interface INotificationPublisher
{
}

/// <summary>Publishes notifications one handler after another (the default publisher).</summary>
public sealed class ForeachAwaitPublisher : INotificationPublisher
{
}
