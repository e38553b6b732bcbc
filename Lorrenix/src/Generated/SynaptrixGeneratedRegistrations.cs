/*
 * Chains the handler registration methods of the application assembly and of each infrastructure
 * assembly into one extension on IServiceCollection, then adds default mediator services only
 * where none are registered yet. The defaults are added after the per-assembly calls, so a
 * publisher or mediator registered by any of those calls takes precedence over the fallback. The
 * same collection is returned so the call can be chained during container setup.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Lorrenix.Generated;

/// <summary>Registrazioni generate dal Synaptrix Source Generator.</summary>
public static class SynaptrixGeneratedRegistrations
{
    public static IServiceCollection AddSynaptrixHandlers(this IServiceCollection services)
    {
        // Application handlers
        Lorrenix.Application.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
        // Infrastructure.Help handlers
        Lorrenix.Infrastructure.Help.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
        // Infrastructure.Invoice.Folder handlers
        Lorrenix.Infrastructure.Invoice.Folder.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
        // Infrastructure.Invoice.Xml handlers
        Lorrenix.Infrastructure.Invoice.Xml.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
        // Infrastructure.Persistence handlers
        Lorrenix.Infrastructure.Persistence.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
        // Infrastructure.Port.FatturaElettronicaApi handlers
        Lorrenix.Infrastructure.Port.FatturaElettronicaApi.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
        // Infrastructure.Port.FattureInCloud handlers
        Lorrenix.Infrastructure.Port.FattureInCloud.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
        // Infrastructure.Port.GoogleCalendar handlers
        Lorrenix.Infrastructure.Port.GoogleCalendar.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
        // Infrastructure.Presentation handlers
        Lorrenix.Infrastructure.Presentation.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
        // Infrastructure.RemoteAccess handlers
        Lorrenix.Infrastructure.RemoteAccess.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
        // Infrastructure.TesseraSanitaria handlers
        Lorrenix.Infrastructure.TesseraSanitaria.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
        // The check looks only at the service type, so any existing INotificationPublisher
        // registration, whatever its implementation or lifetime, stops the ForeachAwaitPublisher
        // default from being added.
        if (!services.Any(d => d.ServiceType == typeof(global::Synaptrix.INotificationPublisher)))
            services.AddSingleton<global::Synaptrix.INotificationPublisher, global::Synaptrix.ForeachAwaitPublisher>();
        // Only IMediator is checked; if ISender alone was registered earlier, a second ISender
        // registration is added, and Microsoft dependency injection resolves the last one added.
        if (!services.Any(d => d.ServiceType == typeof(global::Synaptrix.IMediator)))
        {
            // Both interfaces are transient, so each resolution builds a new Mediator and
            // IMediator and ISender never share an instance.
            services.AddTransient<global::Synaptrix.IMediator, global::Synaptrix.Mediator>();
            services.AddTransient<global::Synaptrix.ISender, global::Synaptrix.Mediator>();
        }
        return services;
    }
}
