using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Commercialista.Commands.GenerateMonthlyZip;

/// <summary>Generates a monthly commercialista ZIP archive for the given company and period.</summary>
public sealed record GenerateMonthlyZipCommand(
    int Year,
    int Month,
    string CompanyId,
    bool IncludePassiveCycle)
    : IRequest<ErrorOr<string>>;
