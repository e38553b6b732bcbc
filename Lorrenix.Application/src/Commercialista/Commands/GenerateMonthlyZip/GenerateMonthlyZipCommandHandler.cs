/*
 * Validates a monthly ZIP request and, only when both the month and the company id pass, hands
 * archive generation to the injected zip service, returning the service's result, success or
 * error, as is.
 */
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Commercialista.Commands.GenerateMonthlyZip;

internal sealed class GenerateMonthlyZipCommandHandler(ICommercialZipService zipService)
    : IRequestHandler<GenerateMonthlyZipCommand, ErrorOr<string>>
{
    public async ValueTask<ErrorOr<string>> Handle(
        GenerateMonthlyZipCommand request,
        CancellationToken cancellationToken)
    {
        // Only the month is range-checked here; the year goes to the service unchecked.
        if (request.Month is < 1 or > 12)
            return Error.Validation("Commercialista.InvalidMonth", "Il mese deve essere compreso tra 1 e 12.");

        if (string.IsNullOrWhiteSpace(request.CompanyId))
            return Error.Validation("Commercialista.InvalidCompanyId", "ID azienda non valido.");

        return await zipService.GenerateAsync(
            request.Year, request.Month, request.CompanyId, request.IncludePassiveCycle, cancellationToken);
    }
}
