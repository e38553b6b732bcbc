/*
 * Fetches one purchase invoice by its ULID string and maps it to the detail DTO. The id check and
 * the handling of repository errors are the same as in the add-line handler.
 */
using ErrorOr;
using Lorrenix.Domain.PurchaseInvoices;
using Synaptrix;

namespace Lorrenix.Application.PurchaseInvoices.Queries;

/// <summary>Dettaglio completo di una fattura fornitore.</summary>
public sealed record GetPurchaseInvoiceDetailQuery(string PurchaseInvoiceId)
    : IRequest<ErrorOr<PurchaseInvoiceDetailDto>>;

/// <summary>Restituisce il dettaglio della fattura identificata dall'ULID in input.</summary>
internal sealed class GetPurchaseInvoiceDetailQueryHandler(IPurchaseInvoiceRepository repository)
    : IRequestHandler<GetPurchaseInvoiceDetailQuery, ErrorOr<PurchaseInvoiceDetailDto>>
{
    public async ValueTask<ErrorOr<PurchaseInvoiceDetailDto>> Handle(
        GetPurchaseInvoiceDetailQuery request, CancellationToken cancellationToken)
    {
        // Validating the id first means an unparseable string never reaches the repository.
        if (!Ulid.TryParse(request.PurchaseInvoiceId, out var ulid))
        {
            return Error.Validation(
                "PurchaseInvoice.Id",
                "L'identificatore fattura non è un ULID valido.");
        }

        var result = await repository.GetByIdAsync(new PurchaseInvoiceId(ulid), cancellationToken);
        if (result.IsError)
        {
            return result.Errors;
        }

        // This point is reached only when the load succeeded, so reading Value here is guarded by
        // the IsError check above.
        return PurchaseInvoiceMapper.ToDetail(result.Value);
    }
}
