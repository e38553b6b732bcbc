// Stands in for the Synaptrix mediator library: the runtime dispatcher that resolves handlers and
// pipeline behaviours from the container.
using System.Collections.Concurrent;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;

namespace Synaptrix;

/// <summary>
/// Sends a request to its registered <see cref="IRequestHandler{TRequest,TResponse}"/> through every
/// registered <see cref="IPipelineBehavior{TRequest,TResponse}"/>, the first registered outermost.
/// </summary>
public class Mediator : IMediator
{
    private static readonly ConcurrentDictionary<Type, MethodInfo> BoxedRoutes = new();
    private static readonly ConcurrentDictionary<Type, MethodInfo> TypedRoutes = new();

    private readonly IServiceProvider _sp;

    public Mediator(IServiceProvider sp) { _sp = sp; }

    public ValueTask<TResponse> Send<TResponse>(IRequest<TResponse> request, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(request);
        return SendCoreAsync<TResponse>(request, cancellationToken);
    }

    public async ValueTask<object?> Send(object request, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(request);
        var route = BoxedRoutes.GetOrAdd(request.GetType(), static t =>
        {
            var response = t.GetInterfaces()
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IRequest<>))
                ?.GetGenericArguments()[0]
                ?? throw new InvalidOperationException($"{t.FullName} is not a request");
            return Method(nameof(DispatchBoxedAsync)).MakeGenericMethod(t, response);
        });
        return await ((ValueTask<object?>)route.Invoke(this, [request, cancellationToken])!).ConfigureAwait(false);
    }

    private async ValueTask<object?> DispatchBoxedAsync<TRequest, TResponse>(object request, CancellationToken cancellationToken)
        where TRequest : IRequest<TResponse>
        => await DispatchAsync<TRequest, TResponse>((TRequest)request, cancellationToken).ConfigureAwait(false);

    private async ValueTask<TResponse> SendCoreAsync<TResponse>(IRequest<TResponse> request, CancellationToken cancellationToken)
    {
        var method = TypedRoutes.GetOrAdd(request.GetType(),
            static t => Method(nameof(DispatchAsync)).MakeGenericMethod(t, typeof(TResponse)));
        return await ((ValueTask<TResponse>)method.Invoke(this, [request, cancellationToken])!).ConfigureAwait(false);
    }

    private static MethodInfo Method(string name)
        => typeof(Mediator).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance)!;

    private async ValueTask<TResponse> DispatchAsync<TRequest, TResponse>(TRequest request, CancellationToken cancellationToken)
        where TRequest : IRequest<TResponse>
    {
        var handler = _sp.GetService<IRequestHandler<TRequest, TResponse>>()
            ?? throw new InvalidOperationException($"No handler registered for {typeof(TRequest).FullName}");

        RequestHandlerDelegate<TResponse> next = ct => handler.Handle(request, ct);
        var behaviors = _sp.GetServices<IPipelineBehavior<TRequest, TResponse>>().ToList();
        // Wrapped last to first, so the first registered behaviour runs outermost.
        for (int i = behaviors.Count - 1; i >= 0; i--)
        {
            var behavior = behaviors[i];
            var inner = next;
            next = ct => behavior.Handle(request, inner, ct);
        }
        return await next(cancellationToken).ConfigureAwait(false);
    }
}
