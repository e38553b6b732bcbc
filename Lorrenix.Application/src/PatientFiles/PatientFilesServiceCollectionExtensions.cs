/*
 * Provides AddPatientFiles, which returns the given service collection unchanged and registers no
 * services.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Lorrenix.Application.PatientFiles;

public static class PatientFilesServiceCollectionExtensions
{
    public static IServiceCollection AddPatientFiles(this IServiceCollection services)
    {
        return services;
    }
}
