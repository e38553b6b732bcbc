/*
 * Catalog category entity. Create and Update both reject a blank name and trim the text fields.
 * Update changes the fields in place only after that check passes. Archive sets the archived flag
 * once and returns a conflict on a second call.
 */
using ErrorOr;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.Catalog;

/// <summary>
/// Categoria del catalogo prodotti/servizi.
/// </summary>
public sealed class Category : Entity<CategoryId>
{
    public string Name { get; private set; } = string.Empty;

    private Category(CategoryId id) : base(id) { }

    public string? Description { get; private set; }
    public int SortOrder { get; private set; }
    public bool IsArchived { get; private set; }

    public static ErrorOr<Category> Create(CategoryId id, string name, string? description = null, int sortOrder = 0)
    {
        if (string.IsNullOrWhiteSpace(name))
            return Error.Validation("Category.Name", "Il nome della categoria non può essere vuoto.");

        // A whitespace-only description trims to an empty string rather than null, so "  " is
        // stored as ""; a null description stays null.
        return new Category(id) { Name = name.Trim(), Description = description?.Trim(), SortOrder = sortOrder };
    }

    public ErrorOr<Updated> Update(string name, string? description, int sortOrder)
    {
        if (string.IsNullOrWhiteSpace(name))
            return Error.Validation("Category.Name", "Il nome della categoria non può essere vuoto.");

        Name = name.Trim();
        Description = description?.Trim();
        SortOrder = sortOrder;
        return Result.Updated;
    }

    public ErrorOr<Updated> Archive()
    {
        if (IsArchived)
            return Error.Conflict("Category.AlreadyArchived", "La categoria è già archiviata.");
        IsArchived = true;
        return Result.Updated;
    }
}
