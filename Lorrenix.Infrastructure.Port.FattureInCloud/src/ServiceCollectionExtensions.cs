using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Lorrenix.Application.DataMigration.FattureInCloud;

namespace Lorrenix.Infrastructure.Port.FattureInCloud;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Register the legacy code pages before any reader is created, otherwise opening the .xls
    /// files can fail on encodings that .NET does not include by default.
    /// </summary>
    public static IServiceCollection AddFattureInCloudImporter(this IServiceCollection services)
    {
        // Registra CodePagesEncodingProvider per supportare encoding legacy (es. Windows-1252 / CP1252)
        // nei file .xls di Fatture in Cloud.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

        // Singleton is possible because the importer holds no state between calls.
        services.AddSingleton<IFattureInCloudImporter, FattureInCloudImporter>();
        return services;
    }
}
