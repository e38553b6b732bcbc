namespace Lorrenix.Domain.PatientFiles.Components;

/// <summary>
/// Motivo dell'ingresso in cartella: descrizione libera + quando il
/// paziente ha iniziato a soffrire (data + modalità) + durata. Tutti
/// opzionali: la cartella può nascere incompleta e maturare nel tempo.
/// </summary>
public sealed record MotivoConsulto(
    string? Description = null,
    DateTimeOffset? OnsetDate = null,
    OnsetKind? Onset = null,
    string? Duration = null,
    string? Keywords = null);
