/*
 * Maps Category to its document and rebuilds it through the validating Category.Create factory.
 * The archived flag is then applied as a separate step.
 */
using ErrorOr;
using Lorrenix.Domain.Catalog;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Mapping;

internal static class CategoryDocumentMapper
{
    internal static CategoryDocument ToDocument(Category category) => new()
    {
        Id = category.Id,
        Name = category.Name,
        Description = category.Description,
        SortOrder = category.SortOrder,
        IsArchived = category.IsArchived
    };

    internal static Category ToDomain(CategoryDocument doc)
    {
        ErrorOr<Category> result = Category.Create(doc.Id, doc.Name, doc.Description, doc.SortOrder);
        // Stored data that fails Create validation throws InvalidOperationException carrying the
        // first error's description.
        if (result.IsError)
            throw new InvalidOperationException("Impossibile ricostruire Category dal documento: " + result.FirstError.Description);

        Category category = result.Value;
        // Create takes no archived flag, so it is replayed through Archive. Without this step,
        // archived categories would load as active.
        if (doc.IsArchived) category.Archive();
        return category;
    }
}
