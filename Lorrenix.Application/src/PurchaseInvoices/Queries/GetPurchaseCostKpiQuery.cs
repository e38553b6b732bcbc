/*
 * Builds a company's purchase cost dashboard for one calendar year. It checks that the company id
 * is a ULID, loads the company's invoices for January 1 to December 31 with no status filter, and
 * keeps only the Registered and Paid ones. It then sums their totals for the year and for the
 * current month. The reported currency is the one that most of those invoices use.
 */
using ErrorOr;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.PurchaseInvoices;
using Synaptrix;

namespace Lorrenix.Application.PurchaseInvoices.Queries;

public sealed record GetPurchaseCostKpiQuery(string CompanyId, int Year) : IRequest<ErrorOr<PurchaseCostKpiDashboardDto>>;

internal sealed class GetPurchaseCostKpiQueryHandler
    : IRequestHandler<GetPurchaseCostKpiQuery, ErrorOr<PurchaseCostKpiDashboardDto>>
{
    private readonly IPurchaseInvoiceRepository _repository;

    public GetPurchaseCostKpiQueryHandler(IPurchaseInvoiceRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<PurchaseCostKpiDashboardDto>> Handle(
        GetPurchaseCostKpiQuery request,
        CancellationToken cancellationToken)
    {
        // An id that does not parse returns a validation error before the repository is called.
        if (!Ulid.TryParse(request.CompanyId, out var companyUlid))
            return Error.Validation("Company.Id", "L'identificatore azienda non è un ULID valido.");

        var dateFrom = new DateOnly(request.Year, 1, 1);
        var dateTo = new DateOnly(request.Year, 12, 31);

        var allYearInvoices = await _repository.GetByCompanyAsync(
            new CompanyId(companyUlid),
            from: dateFrom,
            to: dateTo,
            status: null,
            cancellationToken);

        var activeInvoices = allYearInvoices
            .Where(i => i.Status == PurchaseInvoiceStatus.Registered || i.Status == PurchaseInvoiceStatus.Paid)
            .ToList();

        // The month comes from the server's local clock and is matched only by month number. For a
        // past year, this gives that year's same month.
        var currentMonth = DateTime.Now.Month;
        var yearCosts = activeInvoices.Sum(i => i.TotalAmount.Amount);
        var monthCosts = activeInvoices
            .Where(i => i.IssueDate.Month == currentMonth)
            .Sum(i => i.TotalAmount.Amount);

        // On a tie, OrderByDescending is stable, so the currency group that appears first wins.
        // With no active invoices, the currency falls back to EUR and both sums are zero.
        var currency = activeInvoices.Count > 0
            ? activeInvoices.GroupBy(i => i.Currency).OrderByDescending(g => g.Count()).First().Key
            : "EUR";

        var result = new PurchaseCostKpiDashboardDto(
            CurrentMonthCosts: monthCosts,
            YearCosts: yearCosts,
            Currency: currency);

        return result;
    }
}
