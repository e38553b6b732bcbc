/*
 * Registers the application and XML module handlers first. It then adds a default notification
 * publisher and mediator only when no earlier registration exists, so repeated calls add no
 * duplicates.
 */
using Microsoft.Extensions.DependencyInjection;
using Synaptrix;

namespace Lorrenix.Infrastructure.Port.FatturaElettronicaApi.Generated;

public static class SynaptrixGeneratedRegistrations
{
    public static IServiceCollection AddSynaptrixHandlers(this IServiceCollection services)
    {
        Lorrenix.Application.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
        Lorrenix.Infrastructure.Invoice.Xml.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);

        if (!services.Any(d => d.ServiceType == typeof(INotificationPublisher)))
        {
            services.AddSingleton<INotificationPublisher, ForeachAwaitPublisher>();
        }

        // ISender is added only together with IMediator, as its own transient Mediator, so the two
        // interfaces resolve to different objects.
        if (!services.Any(d => d.ServiceType == typeof(IMediator)))
        {
            services.AddTransient<IMediator, Mediator>();
            services.AddTransient<ISender, Mediator>();
        }

        return services;
    }
}
