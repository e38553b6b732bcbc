namespace Lorrenix.Application.Catalog;

/// <summary>Read model for a catalog product or service.</summary>
public sealed record ProductDto(
    Guid Id,
    Guid CategoryId,
    string CategoryName,
    string Name,
    string? Description,
    string UnitOfMeasure,
    decimal DefaultUnitPrice,
    string Currency,
    decimal VatRate,
    string? VatNature,
    decimal? DefaultDiscountPercent,
    string? InternalCode,
    int? DefaultDurationMinutes);
