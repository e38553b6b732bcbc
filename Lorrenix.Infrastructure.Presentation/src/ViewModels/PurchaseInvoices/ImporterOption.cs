namespace Lorrenix.Infrastructure.Presentation.ViewModels.PurchaseInvoices;

/// <summary>
/// Coppia chiave/etichetta; viene mostrata tramite l'etichetta.
/// </summary>
public sealed record ImporterOption(string Key, string Label)
{
    /// <summary>
    /// Controls that render the option as text display only its label.
    /// </summary>
    public override string ToString() => Label;
}
