/*
 * Wires the invoicing API into dependency injection. Both methods bind options and register a
 * typed HTTP client whose base address and Basic credentials are read from those options each time
 * a client is created. AddFatturaElettronicaApi also registers the invoice sender and the purchase
 * importer. AddFatturaElettronicaApiClient registers the client alone and tolerates a missing URL
 * or user name.
 */
using System.Net.Http.Headers;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Lorrenix.Application.Invoices.Services;
using Lorrenix.Application.PurchaseInvoices;
using Lorrenix.Infrastructure.Port;
using Lorrenix.Infrastructure.Port.FatturaElettronicaApi;

namespace Lorrenix.Infrastructure.Port.FatturaElettronicaApi;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddFatturaElettronicaApi(
        this IServiceCollection services,
        Action<FatturaElettronicaApiOptions> configureOptions)
    {
        services.Configure(configureOptions);

        services.AddHttpClient<IFatturaElettronicaApiClient, FatturaElettronicaApiClient>((sp, client) =>
        {
            FatturaElettronicaApiOptions options = sp.GetRequiredService<Microsoft.Extensions.Options.IOptions<FatturaElettronicaApiOptions>>().Value;
            // Trailing slashes are trimmed and exactly one is added, so relative paths extend the
            // base path instead of replacing its last segment; api and api// both become api/.
            client.BaseAddress = new Uri(options.BaseUrl.TrimEnd('/') + "/");

            // Basic scheme: user name and password joined by a colon, encoded as ASCII, then
            // base64.
            string credentials = Convert.ToBase64String(Encoding.ASCII.GetBytes($"{options.Username}:{options.Password}"));
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", credentials);
        });

        services.AddSingleton<FatturaElettronicaApiInvoiceSender>();
        // Forwards the interface to the concrete singleton, so both registrations share one sender
        // instance.
        services.AddSingleton<IInvoiceSender>(sp => sp.GetRequiredService<FatturaElettronicaApiInvoiceSender>());
        services.AddSingleton<IPurchaseInvoiceImporter, FatturaElettronicaApiPurchaseInvoiceImporter>();

        return services;
    }

    /// <summary>
    /// Registra solo il client HTTP, senza adapter outbound.
    /// </summary>
    public static IServiceCollection AddFatturaElettronicaApiClient(
        this IServiceCollection services,
        Action<FatturaElettronicaApiOptions> configureOptions)
    {
        services.Configure(configureOptions);

        services.AddHttpClient<IFatturaElettronicaApiClient, FatturaElettronicaApiClient>((sp, client) =>
        {
            FatturaElettronicaApiOptions options =
                sp.GetRequiredService<Microsoft.Extensions.Options.IOptions<FatturaElettronicaApiOptions>>().Value;

            // Blank settings are skipped rather than applied, leaving BaseAddress or the
            // Authorization header unset.
            if (!string.IsNullOrWhiteSpace(options.BaseUrl))
            {
                client.BaseAddress = new Uri(options.BaseUrl.TrimEnd('/') + "/");
            }

            if (!string.IsNullOrWhiteSpace(options.Username))
            {
                string credentials = Convert.ToBase64String(
                    Encoding.ASCII.GetBytes($"{options.Username}:{options.Password}"));
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", credentials);
            }
        });

        return services;
    }
}
