/*
 * Company repository adding GetAsync, which takes no id and returns one Company, and SaveAsync.
 */
using ErrorOr;
using Lorrenix.Domain.Repositories;

namespace Lorrenix.Domain.Companies;

public interface ICompanyRepository : IRepository<CompanyId, Company>
{
    Task<ErrorOr<Company>> GetAsync(CancellationToken ct = default);

    Task<ErrorOr<Updated>> SaveAsync(Company company, CancellationToken ct = default);
}
