/*
 * Fixed list of withholding type choices, each holding a string Value, an RT code and an Italian
 * label; DisplayLabel and ToString both give "Code — Label", e.g. "RT03 — Contributo INPS".
 */
using System.Collections.Generic;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Companies;

/// <summary>
/// ViewModel for TipoRitenuta (RT01–RT06), e.g. "RT02 — Ritenuta persone giuridiche".
/// </summary>
public sealed record WithholdingTypeOption(string Value, string Code, string Label)
{
    public string DisplayLabel => $"{Code} — {Label}";
    public override string ToString() => DisplayLabel;

    /// <summary>
    /// Value is a plain string name rather than an enum, so matching a stored choice to an entry is
    /// a string comparison.
    /// </summary>
    public static IReadOnlyList<WithholdingTypeOption> All { get; } =
    [
        new("Individual", "RT01", "Ritenuta persone fisiche"),
        new("LegalEntity", "RT02", "Ritenuta persone giuridiche"),
        new("Inps",       "RT03", "Contributo INPS"),
        new("Enasarco",   "RT04", "Contributo ENASARCO"),
        new("Enpam",      "RT05", "Contributo ENPAM"),
        new("Other",      "RT06", "Altro"),
    ];
}
