/*
 * Opens the invoice preview window from any thread by posting the work to the Avalonia UI thread.
 * The window receives the HTML, the PDF context and the injected PDF service. It is owned by the
 * main window when that window exists and is visible; otherwise it opens on its own.
 */
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using Lorrenix.Application.Invoices.Pdf;
using Lorrenix.Application.Invoices.Services;
using Lorrenix.Infrastructure.Presentation.Views.Invoices;

namespace Lorrenix.Infrastructure.Presentation.Services;

/// <summary>
/// Opens the invoice preview in a <see cref="FatturaPreviewWindow"/>, owned by the main window
/// when there is one.
/// </summary>
public sealed class AvaloniaFatturaPreviewService : IFatturaPreviewService
{
    private readonly IFatturaPdfService _pdfService;

    public AvaloniaFatturaPreviewService(IFatturaPdfService pdfService)
    {
        _pdfService = pdfService;
    }

    public void ShowPreview(string htmlContent, FatturaPdfContext pdfContext)
    {
        // Posting makes the call safe from non-UI threads and returns at once, before the window
        // is shown.
        Dispatcher.UIThread.Post(() =>
        {
            var window = new FatturaPreviewWindow(htmlContent, pdfContext, _pdfService);
            var owner = (Avalonia.Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
            // A missing main window, or one that is not visible, leads to the ownerless Show.
            if (owner is { IsVisible: true })
                window.Show(owner);
            else
                window.Show();
        });
    }
}
