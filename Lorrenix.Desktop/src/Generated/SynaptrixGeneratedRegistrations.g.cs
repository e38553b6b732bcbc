using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Lorrenix.Generated;
using Synaptrix;
using Lorrenix.Infrastructure.Invoice.Folder.Generated;
using Lorrenix.Application.Generated;
using Lorrenix.Infrastructure.Presentation.Generated;
using Lorrenix.Infrastructure.Persistence.Generated;
using Lorrenix.Infrastructure.Port.FatturaElettronicaApi.Generated;
using Lorrenix.Infrastructure.Port.FattureInCloud.Generated;
using Lorrenix.Infrastructure.Invoice.Xml.Generated;
using Lorrenix.Infrastructure.Port.GoogleCalendar.Generated;
using Lorrenix.Infrastructure.RemoteAccess.Generated;
using Lorrenix.Infrastructure.TesseraSanitaria.Generated;
using Lorrenix.Infrastructure.Help.Generated;

namespace Lorrenix.Desktop.Generated;

public static class SynaptrixGeneratedRegistrations
{
    public static IServiceCollection AddSynaptrixHandlers(this IServiceCollection services)
    {
        Lorrenix.Application.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
        Lorrenix.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
        Lorrenix.Infrastructure.Help.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
        Lorrenix.Infrastructure.Invoice.Folder.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
        Lorrenix.Infrastructure.Invoice.Xml.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
        Lorrenix.Infrastructure.Persistence.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
        Lorrenix.Infrastructure.Port.FatturaElettronicaApi.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
        Lorrenix.Infrastructure.Port.FattureInCloud.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
        Lorrenix.Infrastructure.Port.GoogleCalendar.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
        Lorrenix.Infrastructure.Presentation.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
        Lorrenix.Infrastructure.RemoteAccess.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
        Lorrenix.Infrastructure.TesseraSanitaria.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);

        if (!services.Any(d => d.ServiceType == typeof(INotificationPublisher)))
            services.AddSingleton<INotificationPublisher, ForeachAwaitPublisher>();
        if (!services.Any(d => d.ServiceType == typeof(IMediator)))
        {
            services.AddTransient<IMediator, Mediator>();
            services.AddTransient<ISender, Mediator>();
        }

        return services;
    }
}
