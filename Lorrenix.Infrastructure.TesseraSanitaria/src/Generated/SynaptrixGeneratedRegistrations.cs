/*
 * Registers the mediator plumbing for this module. It first runs the application layer's
 * registration method of the same name, then adds a notification publisher and the mediator only
 * when no registration for that service type exists yet. A second call, or an earlier module that
 * registered them, keeps the existing entries.
 */
using System.Linq;
using ErrorOr;
using Microsoft.Extensions.DependencyInjection;
using Lorrenix.Application.Generated;
using Lorrenix.Application.TesseraSanitaria;
using Lorrenix.Application.TesseraSanitaria.Commands;
using Lorrenix.Application.TesseraSanitaria.DTOs;
using Lorrenix.Infrastructure.TesseraSanitaria;
using Synaptrix;

namespace Lorrenix.Infrastructure.TesseraSanitaria.Generated
{
    public static class SynaptrixGeneratedRegistrations
    {
        public static IServiceCollection AddSynaptrixHandlers(this IServiceCollection services)
        {
            Lorrenix.Application.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);

            if (!services.Any(d => d.ServiceType == typeof(INotificationPublisher)))
            {
                services.AddSingleton<INotificationPublisher, ForeachAwaitPublisher>();
            }

            // ISender is added only together with IMediator, so an existing IMediator registration
            // also skips ISender; each interface resolves to its own transient Mediator instance.
            if (!services.Any(d => d.ServiceType == typeof(IMediator)))
            {
                services.AddTransient<IMediator, Mediator>();
                services.AddTransient<ISender, Mediator>();
            }

            return services;
        }
    }
}
