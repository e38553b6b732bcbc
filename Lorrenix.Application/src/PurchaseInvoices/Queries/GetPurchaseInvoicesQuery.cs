/*
 * Lists a company's purchase invoices with optional date and status filters. Each invoice is
 * mapped to a summary DTO, newest issue date first.
 */
using ErrorOr;
using Lorrenix.Domain.PurchaseInvoices;
using Synaptrix;

namespace Lorrenix.Application.PurchaseInvoices.Queries;

/// <summary>Lista fatture fornitore della compagnia, filtrabile per data/stato.</summary>
public sealed record GetPurchaseInvoicesQuery(
    string CompanyId,
    DateOnly? From,
    DateOnly? To,
    string? Status)
    : IRequest<ErrorOr<IReadOnlyList<PurchaseInvoiceSummaryDto>>>;

/// <summary>Restituisce le fatture della compagnia, con filtri opzionali data/stato.</summary>
internal sealed class GetPurchaseInvoicesQueryHandler(IPurchaseInvoiceRepository repository)
    : IRequestHandler<GetPurchaseInvoicesQuery, ErrorOr<IReadOnlyList<PurchaseInvoiceSummaryDto>>>
{
    public async ValueTask<ErrorOr<IReadOnlyList<PurchaseInvoiceSummaryDto>>> Handle(
        GetPurchaseInvoicesQuery request, CancellationToken cancellationToken)
    {
        // Enum.Parse is case-sensitive and throws for a name that matches no PurchaseInvoiceStatus
        // member. A null Status is passed on as null.
        var invoices = await repository.GetByCompanyAsync(
            Lorrenix.Domain.Companies.CompanyId.Parse(request.CompanyId), request.From, request.To,
            request.Status is null ? null : Enum.Parse<PurchaseInvoiceStatus>(request.Status));

        // OrderByDescending is a stable sort, so invoices sharing an issue date keep the order the
        // repository returned them in.
        var summaries = invoices
            .OrderByDescending(i => i.IssueDate)
            .Select(PurchaseInvoiceMapper.ToSummary)
            .ToList();

        // The list converts implicitly into a successful ErrorOr result.
        return summaries;
    }
}
