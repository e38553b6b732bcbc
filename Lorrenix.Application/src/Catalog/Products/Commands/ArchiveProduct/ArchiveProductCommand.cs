/*
 * Request to archive the product with the given id, yielding Updated or a list of errors.
 */
using Synaptrix;
using ErrorOr;

namespace Lorrenix.Application.Catalog.Products.Commands.ArchiveProduct;

public sealed record ArchiveProductCommand(Guid Id) : IRequest<ErrorOr<Updated>>;
