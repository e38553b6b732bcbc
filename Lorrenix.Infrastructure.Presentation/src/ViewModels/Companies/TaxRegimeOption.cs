/*
 * Supplies the fixed list of tax regime choices for the company tax configuration, pairing each
 * TaxRegime value with its RF code and Italian label. All is built once as a static list, and its
 * entries appear in the order written. DisplayLabel joins code and label, so an entry shows as
 * "RF19 — Regime forfettario". Because the type is a record, two options are equal only when
 * value, code and label all match.
 */
using System.Collections.Generic;
using Lorrenix.Domain.Invoices.ValueObjects;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Companies;

/// <summary>
/// ViewModel for a single RegimeFiscale option (RF01–RF19) in the company tax
/// configuration UI. Displays the official code followed by its canonical label.
/// </summary>
public sealed record TaxRegimeOption(TaxRegime Value, string Code, string Label)
{
    /// <summary>Display string shown in the ComboBox, e.g. "RF01 — Ordinario".</summary>
    public string DisplayLabel => $"{Code} — {Label}";

    /// <summary>
    /// Lets a list or ComboBox that shows items through ToString display the code and label without
    /// a display-member binding.
    /// </summary>
    public override string ToString() => DisplayLabel;

    /// <summary>
    /// Initialised once and shared, so a stored TaxRegime can be matched to its option by searching
    /// this list for the entry whose Value equals it.
    /// </summary>
    public static IReadOnlyList<TaxRegimeOption> All { get; } =
    [
        new(TaxRegime.Ordinary,               "RF01", "Ordinario"),
        new(TaxRegime.Minimo,      "RF02", "Contribuenti minimi"),
        new(TaxRegime.Agriculture,             "RF04", "Agricoltura e attività connesse e pesca"),
        new(TaxRegime.SaltAndTobacco,   "RF05", "Vendita sali e tabacchi"),
        new(TaxRegime.Matches,            "RF06", "Commercio fiammiferi"),
        new(TaxRegime.Publishing,              "RF07", "Editoria"),
        new(TaxRegime.PublicTelephony,        "RF08", "Gestione servizi telefonia pubblica"),
        new(TaxRegime.TransportDocuments,    "RF09", "Rivendita documenti di trasporto"),
        new(TaxRegime.Entertainment, "RF10", "Intrattenimenti, giochi e altre attività"),
        new(TaxRegime.TravelAgency,        "RF11", "Agenzie viaggi e turismo"),
        new(TaxRegime.Agritourism,             "RF12", "Agriturismo"),
        new(TaxRegime.DoorToDoor,         "RF13", "Vendite a domicilio"),
        new(TaxRegime.UsedGoods,         "RF14", "Rivenditore beni usati / arte / antiquariato"),
        new(TaxRegime.ArtAuction,         "RF15", "Agenzie vendite all'asta"),
        new(TaxRegime.VatOnCashPA,       "RF16", "IVA per cassa P.A."),
        new(TaxRegime.VatOnCash,           "RF17", "IVA per cassa"),
        new(TaxRegime.Other,                   "RF18", "Altro"),
        new(TaxRegime.FlatRate,       "RF19", "Regime forfettario"),
    ];
}
