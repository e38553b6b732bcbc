using Microsoft.Extensions.DependencyInjection;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.Generated;

public static class SynaptrixGeneratedRegistrations
{
    /// <summary>
    /// This assembly declares no handlers of its own: the application's are registered, then the
    /// publisher and mediator only when no earlier registration exists.
    /// </summary>
    public static IServiceCollection AddSynaptrixHandlers(this IServiceCollection services)
    {
        Lorrenix.Application.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
        if (!services.Any(d => d.ServiceType == typeof(INotificationPublisher))) services.AddSingleton<INotificationPublisher, ForeachAwaitPublisher>();
        if (!services.Any(d => d.ServiceType == typeof(IMediator))) { services.AddTransient<IMediator, Mediator>(); services.AddTransient<ISender, Mediator>(); }
        return services;
    }
}
