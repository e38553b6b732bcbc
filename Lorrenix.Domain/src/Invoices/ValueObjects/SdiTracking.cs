using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.Invoices.ValueObjects;

/// <summary>
/// Snapshot immutabile dello stato SdI (Sistema di Interscambio) calcolato
/// dall'ultima sincronizzazione riuscita con Invoicetronic. Persistito anche
/// su Invoice come projection di lettura rapida per la lista fatture.
/// </summary>
/// <remarks>
/// Decisione D-050.
/// </remarks>
public sealed class SdiTracking : ValueObject
{
    /// <summary>Stato SDI corrente (uppercase). Null = mai sincronizzato (stato legacy).</summary>
    public string? LastStato { get; }

    /// <summary>Messaggio associato allo stato corrente, se disponibile.</summary>
    public string? LastMessage { get; }

    /// <summary>Nome del file XML come ricevuto/spedito dallo SDI (per match cross-id).</summary>
    public string? SdiFileName { get; }

    /// <summary>Timestamp dell'ultimo aggiornamento di stato dallo SDI.</summary>
    public string? LastUpdatedAt { get; }

    /// <summary>Timestamp UTC dell'ultima sincronizzazione con Invoicetronic.</summary>
    public DateTime LastSyncedAtUtc { get; }

    /// <summary>
    /// LastUpdatedAt is kept as the raw trimmed string and is not parsed.
    /// </summary>
    private SdiTracking(
        string? lastStato,
        string? lastMessage,
        string? sdiFileName,
        string? lastUpdatedAt,
        DateTime lastSyncedAtUtc)
    {
        LastStato = lastStato;
        LastMessage = lastMessage;
        SdiFileName = sdiFileName;
        LastUpdatedAt = lastUpdatedAt;
        LastSyncedAtUtc = lastSyncedAtUtc;
    }

    /// <summary>
    /// Blank inputs become null, and MergeWith treats null as "keep the previous value", so a later
    /// sync never clears a field once it is set. Without an explicit timestamp the current UTC time
    /// is used, and a merge always takes the update's timestamp.
    /// </summary>
    public static SdiTracking Create(
        string? lastStato = null,
        string? lastMessage = null,
        string? sdiFileName = null,
        string? lastUpdatedAt = null,
        DateTime? lastSyncedAtUtc = null) =>
        new(
            string.IsNullOrWhiteSpace(lastStato) ? null : lastStato.Trim().ToUpperInvariant(),
            string.IsNullOrWhiteSpace(lastMessage) ? null : lastMessage.Trim(),
            string.IsNullOrWhiteSpace(sdiFileName) ? null : sdiFileName.Trim(),
            string.IsNullOrWhiteSpace(lastUpdatedAt) ? null : lastUpdatedAt.Trim(),
            lastSyncedAtUtc ?? DateTime.UtcNow);

    /// <summary>
    /// Aggiorna snapshot fondendo i campi; preserva i valori non vuoti del
    /// nuovo run e mantiene quelli precedenti se assenti.
    /// </summary>
    public SdiTracking MergeWith(SdiTracking update) =>
        new(
            update.LastStato ?? LastStato,
            update.LastMessage ?? LastMessage,
            update.SdiFileName ?? SdiFileName,
            update.LastUpdatedAt ?? LastUpdatedAt,
            update.LastSyncedAtUtc);

    /// <summary>
    /// The sync timestamp is part of equality, so two snapshots with the same state but different
    /// sync times differ.
    /// </summary>
    protected override IEnumerable<object?> GetEqualityComponents()
    {
        yield return LastStato;
        yield return LastMessage;
        yield return SdiFileName;
        yield return LastUpdatedAt;
        yield return LastSyncedAtUtc;
    }
}
