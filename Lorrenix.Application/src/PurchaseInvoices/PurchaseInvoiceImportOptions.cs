namespace Lorrenix.Application.PurchaseInvoices;

/// <summary>Opzioni di importazione di una fattura passiva.</summary>
public sealed class PurchaseInvoiceImportOptions
{
    /// <summary>Salva automaticamente il fornitore in anagrafica al momento dell'import.</summary>
    public bool AutoSaveSupplierAnagrafica { get; set; } = true;
}
