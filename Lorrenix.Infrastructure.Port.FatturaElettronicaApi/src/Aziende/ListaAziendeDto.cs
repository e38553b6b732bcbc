namespace Lorrenix.Infrastructure.Port.FatturaElettronicaApi.Aziende;

/// <summary>
///     Lista paginata delle aziende restituita da <c>GET /api/{versione}/aziende/lista</c>.
/// </summary>
public sealed class ListaAziendeDto
{
    /// <summary>
    /// Defaults to an empty array, so a payload without this key yields an empty list instead of
    /// null.
    /// </summary>
    public IReadOnlyList<AziendaDto> Aziende { get; init; } = Array.Empty<AziendaDto>();
}
