/*
 * Async get-or-create contract for the accountant settings DTO, plus saving it.
 */
namespace Lorrenix.Application.Commercialista;

public interface IAccountantSettingsStore
{
    Task<AccountantSettingsDto> GetOrCreateAsync(CancellationToken cancellationToken = default);

    Task SaveAsync(AccountantSettingsDto settings, CancellationToken cancellationToken = default);
}
