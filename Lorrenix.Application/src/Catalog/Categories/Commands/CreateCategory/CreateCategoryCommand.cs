/*
 * Creates a category under a freshly generated id. The request is refused with Forbidden while the
 * product catalog module is disabled. Validation belongs to the Category factory, and the
 * repository is written to only with a valid entity.
 */
using ErrorOr;
using Lorrenix.Application.Modules;
using Lorrenix.Domain.Catalog;
using Lorrenix.Domain.Modules;
using Synaptrix;


namespace Lorrenix.Application.Catalog.Categories.Commands.CreateCategory;

public sealed record CreateCategoryCommand(
    string Name,
    string? Description = null,
    int SortOrder = 0) : IRequest<ErrorOr<CategoryDto>>;

internal sealed class CreateCategoryCommandHandler
    : IRequestHandler<CreateCategoryCommand, ErrorOr<CategoryDto>>
{
    private readonly ICategoryRepository _repository;
    private readonly IModuleRegistry _modules;

    public CreateCategoryCommandHandler(ICategoryRepository repository, IModuleRegistry modules)
    {
        _repository = repository;
        _modules = modules;
    }

    public async ValueTask<ErrorOr<CategoryDto>> Handle(
        CreateCategoryCommand request,
        CancellationToken cancellationToken)
    {
        if (!_modules.IsEnabled(LorrenixModule.ProductCatalog))
            return Error.Forbidden(
                "Catalog.ModuleDisabled",
                "Modulo catalogo prodotti non attivo.");

        // SortOrder defaults to 0 and Description to null when the caller omits them. Any
        // validation errors from Create are returned before AddAsync runs.
        var result = Category.Create(
            CategoryId.New(),
            request.Name,
            request.Description,
            request.SortOrder);

        if (result.IsError)
            return result.Errors;

        await _repository.AddAsync(result.Value, cancellationToken);

        // The DTO is built from the same in-memory entity that was handed to AddAsync, including
        // its newly generated id.
        return CatalogMapper.ToCategoryDto(result.Value);
    }
}
