using System.Collections.Generic;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Companies;

/// <summary>
/// Display option for the invoice sender dropdown.
/// "FatturaLorrenix" → cloud service.
/// "Folder"          → local folder mode.
/// </summary>
public sealed record SenderKeyOption(string Key, string DisplayName)
{
    /// <summary>
    /// The dropdown shows DisplayName instead of the record's generated text.
    /// </summary>
    public override string ToString() => DisplayName;

    /// <summary>
    /// Key is the stored value and DisplayName is only shown; list order is dropdown order.
    /// </summary>
    public static IReadOnlyList<SenderKeyOption> All { get; } =
    [
        new("FatturaLorrenix", "Fattura Lorrenix (servizio cloud)"),
        new("Folder",          "Salva in cartella"),
    ];
}
