namespace Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

/// <summary>
/// SdI TipoCassa values for a cash-box contribution (rivalsa) entry.
/// </summary>
public sealed record RivalsaTipoCassaOption(string Code, string Label)
{
    /// <summary>All standard TipoCassa values, with the Gestione Separata INPS entries first.</summary>
    public static IReadOnlyList<RivalsaTipoCassaOption> All { get; } =
    [
        new RivalsaTipoCassaOption("TC22", "Gestione Separata INPS (freelance, 4%)"),
        new RivalsaTipoCassaOption("TC23", "Gestione Separata INPS non iscritto (1%)"),
        new RivalsaTipoCassaOption("TC01", "INARCASSA (architetti e ingegneri)"),
        new RivalsaTipoCassaOption("TC02", "CPDC (dottori commercialisti)"),
        new RivalsaTipoCassaOption("TC03", "INPGI (giornalisti)"),
        new RivalsaTipoCassaOption("TC04", "ENASARCO (agenti di commercio)"),
        new RivalsaTipoCassaOption("TC05", "ENPAM (medici)"),
        new RivalsaTipoCassaOption("TC06", "EPAP (psicologi)"),
        new RivalsaTipoCassaOption("TC07", "CAGR (geometri)"),
        new RivalsaTipoCassaOption("TC08", "CNA (notai)"),
        new RivalsaTipoCassaOption("TC09", "CNF (avvocati)"),
        new RivalsaTipoCassaOption("TC10", "CNPR (ragionieri)"),
        new RivalsaTipoCassaOption("TC13", "INPS"),
        new RivalsaTipoCassaOption("TC14", "CNPTIF"),
        new RivalsaTipoCassaOption("TC17", "CIPAG (geometri liberi professionisti)"),
        new RivalsaTipoCassaOption("TC19", "EPPI (periti industriali)"),
        new RivalsaTipoCassaOption("TC20", "EPAP"),
        new RivalsaTipoCassaOption("TC21", "INPGI2"),
        new RivalsaTipoCassaOption("TC24", "ENPAiA"),
    ];

    /// <summary>
    /// Puts the code in front of the label so the list shows both, e.g. "TC22 — Gestione Separata
    /// INPS (freelance, 4%)". Code stays the value to store. The list order is not sorted by code,
    /// because the two Gestione Separata INPS entries come first.
    /// </summary>
    public string DisplayLabel => $"{Code} — {Label}";
}
