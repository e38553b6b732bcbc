/*
 * Fixed lookup lists for Italian VAT pickers: rates with percentage labels, and Natura codes with
 * Italian descriptions. Both record types override `ToString`, so controls that render items
 * through `ToString` show the readable label instead of the default record text. The two lists are
 * static, read-only and created once, so every view that binds to them shares the same instances.
 */
using System.Collections.Generic;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

/// <summary>VAT rate entry: display label and numeric value.</summary>
public sealed record VatRateOption(decimal Rate, string Label)
{
    /// <summary>
    /// Returns only the label, so a rate of 22 shows as "22%" in a plain list.
    /// </summary>
    public override string ToString() => Label;
}

/// <summary>VAT nature (Natura) entry: codice, descrizione e label combinate.</summary>
public sealed record VatNatureOption(string Code, string Description)
{
    /// <summary>
    /// Joins the code and the description with an em dash; for example, "N4" and "Esenti" give "N4
    /// — Esenti". `ToString` returns the same text.
    /// </summary>
    public string DisplayLabel => $"{Code} — {Description}";
    public override string ToString() => DisplayLabel;
}

/// <summary>Constant lookups for Italian VAT — rates and Natura codes.</summary>
public static class ItalianVatConstants
{
    /// <summary>
    /// Each rate is a whole percentage, so `22m` means 22 percent, not 0.22. Entries run in
    /// ascending order from 0 to 22, and the collection expression builds the list once, when the
    /// class is first used.
    /// </summary>
    public static IReadOnlyList<VatRateOption> Rates { get; } =
    [
        new(0m,  "0%"),
        new(4m,  "4%"),
        new(5m,  "5%"),
        new(10m, "10%"),
        new(22m, "22%"),
    ];

    /// <summary>Codici &quot;Natura&quot; con descrizione italiana (N1-N7 + N6.x).</summary>
    public static IReadOnlyList<VatNatureOption> Natures { get; } =
    [
        new("N1",   "Escluse ex art. 15 DPR 633/72"),
        new("N2.1", "Non soggette — artt. 7-7septies DPR 633/72"),
        new("N2.2", "Non soggette — altri casi"),
        new("N3.1", "Non imponibili — esportazioni"),
        new("N3.2", "Non imponibili — cessioni intracomunitarie"),
        new("N3.3", "Non imponibili — cessioni verso San Marino"),
        new("N3.4", "Non imponibili — operazioni assimilate all'esportazione"),
        new("N3.5", "Non imponibili — dichiarazioni d'intento"),
        new("N3.6", "Non imponibili — altri casi plafond"),
        new("N4",   "Esenti"),
        new("N5",   "Regime del margine / IVA non esposta in fattura"),
        new("N6.1", "Reverse charge — rottami e materiali di recupero"),
        new("N6.2", "Reverse charge — oro e argento"),
        new("N6.3", "Reverse charge — subappalto nel settore edile"),
        new("N6.4", "Reverse charge — cessione di fabbricati"),
        new("N6.5", "Reverse charge — telefoni cellulari"),
        new("N6.6", "Reverse charge — prodotti elettronici"),
        new("N6.7", "Reverse charge — prestazioni comparto edile"),
        new("N6.8", "Reverse charge — settore energetico"),
        new("N6.9", "Reverse charge — altri casi"),
        new("N7",   "IVA assolta in altro stato UE"),
    ];
}
