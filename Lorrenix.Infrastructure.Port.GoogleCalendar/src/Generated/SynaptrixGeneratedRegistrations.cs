/*
 * Registers the application's generated handlers, then adds a default notification publisher and a
 * transient mediator only where no registration for that service type already exists.
 */
using Microsoft.Extensions.DependencyInjection;
using Synaptrix;

namespace Lorrenix.Infrastructure.Port.GoogleCalendar.Generated;

public static class SynaptrixGeneratedRegistrations
{
    public static IServiceCollection AddSynaptrixHandlers(this IServiceCollection services)
    {
        Lorrenix.Application.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
        if (!services.Any(d => d.ServiceType == typeof(INotificationPublisher))) services.AddSingleton<INotificationPublisher, ForeachAwaitPublisher>();
        // An existing IMediator also skips the ISender registration.
        if (!services.Any(d => d.ServiceType == typeof(IMediator))) { services.AddTransient<IMediator, Mediator>(); services.AddTransient<ISender, Mediator>(); }
        return services;
    }
}
