/*
 * Request that replaces every editable field of the product with the given id; when
 * DefaultDurationMinutes is omitted, null is passed on.
 */
using Synaptrix;
using ErrorOr;

namespace Lorrenix.Application.Catalog.Products.Commands.UpdateProduct;

public sealed record UpdateProductCommand(
    Guid Id,
    Guid CategoryId,
    string Name,
    string Description,
    string UnitOfMeasure,
    decimal DefaultUnitPrice,
    string Currency,
    decimal VatRate,
    string VatNature,
    decimal? DefaultDiscountPercent,
    string InternalCode,
    int? DefaultDurationMinutes = null) : IRequest<ErrorOr<Updated>>;
