using System.Linq;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Lorrenix.Application.Invoices.Pdf;
using Lorrenix.Application.Invoices.Services;

namespace Lorrenix.Infrastructure.Presentation.Views.Invoices;

/// <summary>
/// Finestra di anteprima della fattura elettronica.
///
/// <para>
/// Mostra due viste commutabili tramite i due bottoni nella toolbar:
/// <list type="bullet">
///   <item><description>
///     <b>HTML</b> (default) — navigazione HTML via <c>NativeWebView.NavigateToString</c>.
///   </description></item>
///   <item><description>
///     <b>PDF</b> — genera (on-demand al primo toggle) il PDF e lo mostra
///     nel medesimo <c>NativeWebView</c> tramite un file temporaneo. È una
///     <b>copia di cortesia</b>.
///   </description></item>
/// </list>
/// </para>
///
/// <para>
/// Il bottone <b>“⬇ Salva PDF”</b> apre un <c>StorageProvider.SaveFilePickerAsync</c>,
/// genera il PDF e lo scrive sul path scelto dall'utente.
/// </para>
/// </summary>
public partial class FatturaPreviewWindow : Window
{
    private enum PreviewMode
    {
        Html,
        Pdf,
    }

    private readonly string _htmlContent;
    private readonly FatturaPdfContext _pdfContext;
    private readonly IFatturaPdfService _pdfService;

    /// <summary>Byte del PDF generato (cache, evita di rigenerarlo a ogni toggle).</summary>
    private byte[]? _pdfBytes;

    /// <summary>Path del file temporaneo PDF scritto in <c>%TEMP%</c> per il viewer nativo.</summary>
    private string? _pdfTempPath;

    /// <summary>Modalità di visualizzazione corrente (HTML is default).</summary>
    private PreviewMode _currentMode = PreviewMode.Html;

    /// <summary>
    /// Crea la finestra di anteprima.
    /// </summary>
    /// <param name="htmlContent">HTML da mostrare nel WebView.</param>
    /// <param name="pdfContext">Contesto completo per la generazione del PDF.</param>
    /// <param name="pdfService">Servizio PDF. Non null.</param>
    public FatturaPreviewWindow(string htmlContent, FatturaPdfContext pdfContext, IFatturaPdfService pdfService)
    {
        InitializeComponent();

        _htmlContent = htmlContent;
        _pdfContext  = pdfContext;
        _pdfService  = pdfService;

        Title = "Anteprima – Fattura " + pdfContext.Invoice.Number;

        // NavigateToString viene chiamato quando l'adattatore WebView di Avalonia è pronto.
        WebView.AdapterCreated += (_, __) => ShowHtml();
    }

    // ---------------------------------------------------------------- Bottoni

    /// <summary>Mostra l'anteprima HTML (default).</summary>
    private void OnShowHtmlClick(object? sender, RoutedEventArgs e)
    {
        // Clicking the already active tab does nothing and does not reload the page.
        if (_currentMode == PreviewMode.Html) return;
        _currentMode = PreviewMode.Html;
        UpdateTabStyles();
        ShowHtml();
    }

    private void ShowHtml()
    {
        WebView.NavigateToString(_htmlContent);
    }

    /// <summary>Mostra l'anteprima PDF (genera e mostra nel medesimo <c>NativeWebView</c>).</summary>
    private async void OnShowPdfClick(object? sender, RoutedEventArgs e)
    {
        if (_currentMode == PreviewMode.Pdf) return;
        _currentMode = PreviewMode.Pdf;
        UpdateTabStyles();

        await ShowPdfPreviewAsync();
    }

    private async System.Threading.Tasks.Task ShowPdfPreviewAsync()
    {
        // This keeps the button disabled while generation and the file write are in progress.
        PdfTabButton.IsEnabled = false;
        try
        {
            // The bytes are cached and shared with the save button, so a successful generation
            // happens at most once per window. A failed one is retried on the next click.
            if (_pdfBytes is null)
            {
                _pdfBytes = await GeneratePdfBytesAsync();
            }

            // A null here means generation failed and the title already shows the error. The mode
            // stays Pdf and the view is left unchanged.
            if (_pdfBytes is null) return;

            // One temp path per window. Each later switch to PDF overwrites the same file, so
            // OnClosed has only this one file to delete.
            if (_pdfTempPath is null)
            {
                _pdfTempPath = System.IO.Path.Combine(
                    System.IO.Path.GetTempPath(),
                    $"lorrenix_preview_{System.Guid.NewGuid():N}.pdf");
            }

            await System.IO.File.WriteAllBytesAsync(_pdfTempPath, _pdfBytes);
            // GetTempPath returns an absolute path, so the Uri constructor yields a file URI the
            // web view can open.
            WebView.Navigate(new System.Uri(_pdfTempPath));
        }
        finally
        {
            PdfTabButton.IsEnabled = true;
        }
    }

    /// <summary>
    /// Apre uno <c>StorageProvider.SaveFilePickerAsync</c> e scrive il PDF su disco.
    /// Suggerisce <c>{Numero}_CopiaDiCortesia.pdf</c> come nome predefinito.
    /// </summary>
    private async void OnSavePdfClick(object? sender, RoutedEventArgs e)
    {
        // Disabling the button stops a second click from opening another picker while this one is
        // pending.
        SavePdfButton.IsEnabled = false;
        try
        {
            if (_pdfBytes is null)
            {
                _pdfBytes = await GeneratePdfBytesAsync();
            }
            if (_pdfBytes is null) return;

            // Characters that are invalid in file names become '_', e.g. "12/2024" gives
            // "12_2024_CopiaDiCortesia.pdf".
            var safeNumber = string.Concat(_pdfContext.Invoice.Number.Select(c =>
                System.IO.Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));

            var picker = StorageProvider.SaveFilePickerAsync(new Avalonia.Platform.Storage.FilePickerSaveOptions
            {
                Title              = "Salva copia di cortesia PDF",
                SuggestedFileName  = safeNumber + "_CopiaDiCortesia.pdf",
                FileTypeChoices    = new[]
                {
                    new Avalonia.Platform.Storage.FilePickerFileType("PDF")
                    {
                        Patterns = new[] { "*.pdf" },
                    },
                },
            });

            var file = await picker;
            // A null result means the user cancelled the picker, so nothing is written.
            if (file is null) return;

            await using var outStream = await file.OpenWriteAsync();
            await outStream.WriteAsync(_pdfBytes);
        }
        finally
        {
            SavePdfButton.IsEnabled = true;
        }
    }

    /// <summary>
    /// Genera il PDF dal <see cref="_pdfService"/>, offloading la chiamata sincrona al
    /// thread pool per non bloccare l'UI.
    ///
    /// <para>
    /// Restituisce i byte generati. Se la generazione fallisce, mostra il primo errore
    /// nel titlebar della finestra e restituisce <see langword="null"/>.
    /// </para>
    /// </summary>
    private async System.Threading.Tasks.Task<byte[]?> GeneratePdfBytesAsync()
    {
        // Generate is synchronous, so it runs on the thread pool. The await resumes on the UI
        // thread before Title is set.
        var result = await System.Threading.Tasks.Task.Run(() => _pdfService.Generate(_pdfContext, null));
        if (result.IsError)
        {
            // Only the first error is shown, and it replaces the title that held the invoice
            // number.
            Title = "Errore PDF: " + result.FirstError.Description;
            return null;
        }
        return result.Value;
    }

    // ---------------------------------------------------------------- Stile bottoni

    /// <summary>
    /// Aggiorna lo stile dei due bottoni toggle per evidenziare quello corrente.
    /// </summary>
    private void UpdateTabStyles()
    {
        // The XAML starts with HtmlTabButton marked accent to match the Html default mode.
        if (_currentMode == PreviewMode.Html)
        {
            HtmlTabButton.Classes.Add("accent");
            PdfTabButton.Classes.Remove("accent");
        }
        else
        {
            PdfTabButton.Classes.Add("accent");
            HtmlTabButton.Classes.Remove("accent");
        }
    }

    private void OnCloseClick(object? sender, RoutedEventArgs e) => Close();

    protected override void OnClosed(System.EventArgs e)
    {
        base.OnClosed(e);
        // Cleanup del PDF temporaneo per non sporcare $env:TEMP.
        if (_pdfTempPath is not null && System.IO.File.Exists(_pdfTempPath))
        {
            System.IO.File.Delete(_pdfTempPath);
        }
    }
}
