/*
 * Async contract to switch the application to the given company id.
 */
using Lorrenix.Domain.Companies;

namespace Lorrenix.Application.Companies;

public interface ICompanySwitchService
{
    Task SwitchToAsync(CompanyId companyId, CancellationToken ct = default);
}
