using System.Linq;
using Microsoft.Extensions.DependencyInjection;

namespace Lorrenix.Infrastructure.RemoteAccess.Generated;

/// <summary>
/// Extension methods for Synaptrix handler registration in this assembly.
/// </summary>
public static class SynaptrixGeneratedRegistrations
{
    /// <summary>
    /// Registers the Synaptrix handlers of the Application assembly
    /// and the default mediator services.
    /// </summary>
    /// <param name="services">The DI service collection.</param>
    /// <returns>The service collection for chaining.</returns>
    public static IServiceCollection AddSynaptrixHandlers(this IServiceCollection services)
    {
        // Register handlers from the Application assembly
        Lorrenix.Application.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);

        // Register default publisher and IMediator (only if not already registered by another module)
        if (!services.Any(d => d.ServiceType == typeof(Synaptrix.INotificationPublisher)))
            services.AddSingleton<Synaptrix.INotificationPublisher, Synaptrix.ForeachAwaitPublisher>();
        // ISender is added only together with IMediator, so a module that has already registered
        // IMediator also decides whether ISender exists. These checks only see registrations made
        // before this call, including the Application handlers above.
        if (!services.Any(d => d.ServiceType == typeof(Synaptrix.IMediator)))
        {
            services.AddTransient<Synaptrix.IMediator, Synaptrix.Mediator>();
            // Being transient, each resolution builds a new Mediator, so IMediator and ISender
            // never share an instance.
            services.AddTransient<Synaptrix.ISender, Synaptrix.Mediator>();
        }

        return services;
    }
}
