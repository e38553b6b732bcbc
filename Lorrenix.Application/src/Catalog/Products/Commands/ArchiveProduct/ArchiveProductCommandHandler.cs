/*
 * Handles ArchiveProductCommand by checking that the product catalog module is enabled, loading
 * the product by id, asking the domain entity to archive itself and saving it through the
 * repository. Each failure returns early as an error: Forbidden when the module is off, NotFound
 * when no product matches, or the errors Archive reports. Updated is returned only after
 * UpdateAsync completes.
 */
using Microsoft.Extensions.Logging;
using Synaptrix;
using ErrorOr;
using Lorrenix.Application.Modules;
using Lorrenix.Domain.Catalog;
using Lorrenix.Domain.Modules;

namespace Lorrenix.Application.Catalog.Products.Commands.ArchiveProduct;

internal sealed class ArchiveProductCommandHandler
    : IRequestHandler<ArchiveProductCommand, ErrorOr<Updated>>
{
    private readonly IProductRepository _repository;
    private readonly IModuleRegistry _modules;

    public ArchiveProductCommandHandler(IProductRepository repository, IModuleRegistry modules)
    {
        _repository = repository;
        _modules = modules;
    }

    public async ValueTask<ErrorOr<Updated>> Handle(
        ArchiveProductCommand request,
        CancellationToken cancellationToken)
    {
        // The module check runs before any lookup, so a disabled module yields Forbidden even for
        // an id that matches no product.
        if (!_modules.IsEnabled(LorrenixModule.ProductCatalog))
        {
            return Error.Forbidden(
                "Catalog.ModuleDisabled",
                "Modulo catalogo prodotti non attivo.");
        }

        var product = await _repository.FindByIdAsync(
            new ProductId(request.Id),
            cancellationToken);

        if (product is null)
        {
            return Error.NotFound(
                "Product.NotFound",
                $"Prodotto con id '{request.Id}' non trovato.");
        }

        var archiveResult = product.Archive();
        if (archiveResult.IsError)
        {
            return archiveResult.Errors;
        }

        await _repository.UpdateAsync(product, cancellationToken);
        return Result.Updated;
    }
}
