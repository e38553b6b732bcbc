/*
 * Stored form of a catalog category: typed id, optional name and description, sort position,
 * archived flag.
 */
using Lorrenix.Domain.Catalog;

namespace Lorrenix.Infrastructure.Persistence.Documents;

public class CategoryDocument
{
    public CategoryId Id { get; set; } = null!;
    public string? Name { get; set; }
    public string? Description { get; set; }
    public int SortOrder { get; set; }
    public bool IsArchived { get; set; }
}
