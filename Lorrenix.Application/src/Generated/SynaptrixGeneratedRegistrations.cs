using Lorrenix.Application.PatientFiles.Behaviors;
using Lorrenix.Application.Privacy;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Synaptrix;

namespace Lorrenix.Application.Generated;

public static class SynaptrixGeneratedRegistrations
{
    /// <summary>
    /// Registers every request handler of this assembly, both as itself (GeneratedMediator resolves
    /// the concrete handler) and as its IRequestHandler (for the runtime Mediator); then the audit
    /// and clinical-consent behaviours, audit outermost; then GeneratedMediator as IMediator and
    /// ISender in place of any mediator registered before. Every part's registration chains here,
    /// so a second call changes nothing.
    /// </summary>
    public static IServiceCollection AddSynaptrixHandlers(this IServiceCollection services)
    {
        if (services.Any(d => d.ServiceType == typeof(GeneratedMediator)))
            return services;

        foreach (var type in typeof(SynaptrixGeneratedRegistrations).Assembly.GetTypes())
        {
            if (type.IsAbstract || type.IsGenericTypeDefinition)
                continue;

            var contracts = type.GetInterfaces()
                .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IRequestHandler<,>))
                .ToList();
            if (contracts.Count == 0)
                continue;

            services.AddTransient(type);
            foreach (var contract in contracts)
                services.AddTransient(contract, type);
        }

        services.AddTransient(typeof(IPipelineBehavior<,>), typeof(AuditPipelineBehavior<,>));
        services.AddTransient(typeof(IPipelineBehavior<,>), typeof(RequireClinicalConsentBehavior<,>));

        services.RemoveAll<IMediator>();
        services.RemoveAll<ISender>();
        services.AddTransient<GeneratedMediator>();
        services.AddTransient<IMediator>(sp => sp.GetRequiredService<GeneratedMediator>());
        services.AddTransient<ISender>(sp => sp.GetRequiredService<GeneratedMediator>());
        return services;
    }
}
