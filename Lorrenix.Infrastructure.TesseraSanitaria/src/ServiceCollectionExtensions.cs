/*
 * Wires the Tessera Sanitaria infrastructure into dependency injection. The cipher service and XML
 * builder are registered as singletons. The sending, outcome and error-detail clients are typed
 * HTTP clients that share one handler factory. The transient service facade consumes them.
 */
using System;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.DependencyInjection;
using Lorrenix.Application.TesseraSanitaria;
using Lorrenix.Infrastructure.TesseraSanitaria.Crypto;
using Lorrenix.Infrastructure.TesseraSanitaria.Services;

namespace Lorrenix.Infrastructure.TesseraSanitaria;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddTesseraSanitaria(
        this IServiceCollection services)
    {
        services.AddSingleton<SanitelCifraturaService>();
        services.AddSingleton<TesseraSanitariaXmlBuilder>();

        services
            .AddHttpClient<TesseraSanitariaSoapClient>()
            .ConfigurePrimaryHttpMessageHandler(StsDomainHandler);

        services
            .AddHttpClient<EsitoInvioClient>()
            .ConfigurePrimaryHttpMessageHandler(StsDomainHandler);

        services
            .AddHttpClient<DettaglioErroriClient>()
            .ConfigurePrimaryHttpMessageHandler(StsDomainHandler);

        services.AddTransient<ITesseraSanitariaService, TesseraSanitariaService>();

        return services;
    }

    /// <summary>
    /// Each typed client gets a new default HttpClientHandler with no custom certificate or
    /// validation settings; the service provider argument is ignored.
    /// </summary>
    private static HttpClientHandler StsDomainHandler(IServiceProvider _) => new();
}
