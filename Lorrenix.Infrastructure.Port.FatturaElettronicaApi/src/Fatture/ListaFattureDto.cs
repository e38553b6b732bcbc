namespace Lorrenix.Infrastructure.Port.FatturaElettronicaApi.Fatture;

/// <summary>
///     Lista paginata delle fatture restituita da <c>GET /api/{versione}/fatture/lista</c>.
/// </summary>
public sealed class ListaFattureDto
{
    /// <summary>
    /// Defaults to an empty array, so a payload without this key yields an empty list instead of
    /// null.
    /// </summary>
    public IReadOnlyList<FatturaDto> Fatture { get; init; } = Array.Empty<FatturaDto>();
}
