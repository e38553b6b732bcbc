namespace Lorrenix.Application.Catalog;

/// <summary>Read model for a catalog category.</summary>
public sealed record CategoryDto(
    Guid Id,
    string Name,
    string? Description,
    int SortOrder,
    bool IsArchived);
