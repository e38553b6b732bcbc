/*
 * Loads and saves the health-expense submission settings asynchronously, always as a single DTO.
 */
using Lorrenix.Application.TesseraSanitaria.DTOs;

namespace Lorrenix.Application.TesseraSanitaria;

public interface ITesseraSanitariaSettingsStore
{
    Task<TesseraSanitariaSettingsDto> GetAsync(CancellationToken cancellationToken = default);
    Task SaveAsync(TesseraSanitariaSettingsDto settings, CancellationToken cancellationToken = default);
}
