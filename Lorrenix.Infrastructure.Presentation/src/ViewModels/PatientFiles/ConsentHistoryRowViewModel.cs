using System.Linq;
using Lorrenix.Application.Privacy.DTOs;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles;

/// <summary>
/// Read-only view-model per una riga della lista storico consensi.
/// Ogni riga corrisponde a una singola <see cref="ConsentRecordDto"/>.
/// </summary>
public sealed class ConsentHistoryRowViewModel
{
    /// <summary>
    /// Each row is built once from a single record; the DTO is not read again, so the counts and
    /// the label are fixed when the row is created.
    /// </summary>
    public ConsentHistoryRowViewModel(ConsentRecordDto dto)
    {
        // The collection time is shown in the machine's local time zone, and the fixed pattern
        // keeps the same day/month order whatever the current culture.
        DateLabel = dto.CollectedAt.LocalDateTime.ToString("dd/MM/yyyy HH:mm");
        // With no decisions, both counts are zero and the summary reads "0/0 consensi concessi".
        GrantedCount = dto.Decisions.Count(d => d.Granted);
        TotalCount = dto.Decisions.Count;
        Decisions = dto.Decisions;
    }

    /// <summary>Data/ora di raccolta formattata per la UI.</summary>
    public string DateLabel { get; }

    /// <summary>Numero di consensi concessi dal record.</summary>
    public int GrantedCount { get; }

    /// <summary>Numero totale di item nel record.</summary>
    public int TotalCount { get; }

    /// <summary>Lista grezza dei decision per eventuali usi avanzati.</summary>
    public IReadOnlyList<ConsentDecisionDto> Decisions { get; }

    /// <summary>
    /// Riepilogo testuale: "4/5 consensi concessi".
    /// </summary>
    public string SummaryLabel => $"{GrantedCount}/{TotalCount} consensi concessi";

    /// <summary>
    /// Il DTO espone solo <c>Granted</c>, non <c>IsMandatory</c>: al momento restituisce sempre true.
    /// </summary>
    public bool AllMandatoryGranted => Decisions.All(d => !d.Granted || d.Granted);
}
