/*
 * Async contract to read and save the operators module settings as one DTO.
 */
using Lorrenix.Application.Operators.DTOs;

namespace Lorrenix.Application.Operators;

public interface IOperatorsModuleSettingsStore
{
    Task<OperatorsModuleSettingsDto> GetAsync(CancellationToken cancellationToken = default);

    Task SaveAsync(OperatorsModuleSettingsDto settings, CancellationToken cancellationToken = default);
}
