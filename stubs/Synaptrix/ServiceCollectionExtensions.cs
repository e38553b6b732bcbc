// Stands in for the Synaptrix mediator library: its core container registrations.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Synaptrix;

public static class SynaptrixServiceCollectionExtensions
{
    /// <summary>Adds the default publisher and the runtime mediator unless others are registered.</summary>
    public static IServiceCollection AddSynaptrixCoreServices(this IServiceCollection services)
    {
        services.TryAddSingleton<INotificationPublisher, ForeachAwaitPublisher>();
        services.TryAddTransient<IMediator, Mediator>();
        services.TryAddTransient<ISender, Mediator>();
        return services;
    }
}
