using Microsoft.Extensions.DependencyInjection;
using Synaptrix;

namespace Lorrenix.Infrastructure.Invoice.Folder.Generated;



public static class SynaptrixGeneratedRegistrations
{
    public static IServiceCollection AddSynaptrixHandlers(this IServiceCollection services)
    {
        Lorrenix.Application.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
        Lorrenix.Infrastructure.Invoice.Xml.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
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
