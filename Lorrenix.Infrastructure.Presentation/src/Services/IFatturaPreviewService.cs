using Lorrenix.Application.Invoices.Pdf;

namespace Lorrenix.Infrastructure.Presentation.Services;

/// <summary>
/// Opens a preview of the invoice HTML; the PDF context travels alongside for later export.
/// </summary>
public interface IFatturaPreviewService
{
    /// <summary>
    /// Mostra l'anteprima della FatturaElettronica.
    /// </summary>
    void ShowPreview(string htmlContent, FatturaPdfContext pdfContext);
}
