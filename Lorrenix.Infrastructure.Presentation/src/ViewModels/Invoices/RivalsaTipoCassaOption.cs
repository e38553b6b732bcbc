/*
 * Lists the cash-box (TipoCassa) codes a rivalsa entry can choose, each pairing a code with a
 * readable label for display in a selector. All is built once as a static read-only list, with
 * TC22 and TC23 placed first and the remaining codes following in ascending order. DisplayLabel
 * joins the code and the label so both can appear on one line.
 */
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
        new RivalsaTipoCassaOption("TC01", "CNPAF (avvocati)"),
        new RivalsaTipoCassaOption("TC02", "CPDC (dottori commercialisti)"),
        new RivalsaTipoCassaOption("TC03", "CIPAG (geometri)"),
        new RivalsaTipoCassaOption("TC04", "INARCASSA (architetti e ingegneri)"),
        new RivalsaTipoCassaOption("TC05", "CNN (notai)"),
        new RivalsaTipoCassaOption("TC06", "CNPR (ragionieri)"),
        new RivalsaTipoCassaOption("TC07", "ENASARCO (agenti di commercio)"),
        new RivalsaTipoCassaOption("TC08", "ENPACL (consulenti del lavoro)"),
        new RivalsaTipoCassaOption("TC09", "ENPAM (medici)"),
        new RivalsaTipoCassaOption("TC10", "ENPAF (farmacisti)"),
        new RivalsaTipoCassaOption("TC13", "Fondo previdenza impiegati imprese di spedizione e agenzie marittime"),
        new RivalsaTipoCassaOption("TC14", "INPGI (giornalisti)"),
        new RivalsaTipoCassaOption("TC17", "EPPI (periti industriali)"),
        new RivalsaTipoCassaOption("TC18", "EPAP (pluricategoria)"),
        new RivalsaTipoCassaOption("TC19", "ENPAB (biologi)"),
        new RivalsaTipoCassaOption("TC20", "ENPAPI (infermieri)"),
        new RivalsaTipoCassaOption("TC21", "ENPAP (psicologi)"),
        new RivalsaTipoCassaOption("TC24", "ENPAiA"),
    ];

    /// <summary>
    /// For TC22 this yields "TC22 — Gestione Separata INPS (freelance, 4%)", keeping the code
    /// visible alongside the description.
    /// </summary>
    public string DisplayLabel => $"{Code} — {Label}";
}
