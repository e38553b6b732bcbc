/*
 * Registers the folder sender and folder importer as singletons, using the caller's factory for
 * the bookmark store.
 */
using Lorrenix.Application.Invoices.Services;
using Lorrenix.Application.PurchaseInvoices;
using Microsoft.Extensions.DependencyInjection;

namespace Lorrenix.Infrastructure.Invoice.Folder;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddFolderInvoiceSender(
        this IServiceCollection services,
        Func<IServiceProvider, IFolderBookmarkStore> bookmarkStoreFactory)
    {
        services.AddSingleton(bookmarkStoreFactory);
        services.AddSingleton<FolderInvoiceSender>();
        // Forwarding resolves IInvoiceSender to the same FolderInvoiceSender instance instead of
        // building a second one.
        services.AddSingleton<IInvoiceSender>(sp => sp.GetRequiredService<FolderInvoiceSender>());
        services.AddSingleton<IPurchaseInvoiceImporter, FolderPurchaseInvoiceImporter>();
        return services;
    }
}
