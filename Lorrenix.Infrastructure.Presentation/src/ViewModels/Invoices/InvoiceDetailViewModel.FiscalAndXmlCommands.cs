/*
 * Commands on the invoice detail screen for accepting, rejecting and cancelling an invoice, saving
 * and previewing its FatturaPA XML, and editing stamp, withholding tax, rivalsa and a target net
 * payable. Each command sends a request through _sender, puts the first error's description into
 * an error property and stops, or on success reloads the invoice by Id through LoadAsync. The edit
 * panels follow a start, cancel, save order: Start copies values from _currentDto into the Edit
 * properties and raises the matching IsEditing flag, and Save validates them, sends the commands,
 * lowers the flag and reloads. Static helpers turn a send outcome or a list of errors into
 * aligned, multi-line Italian text.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Layout;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Lifter.Core;
using Lifter.Core.Dialog;
using Lorrenix.Application.Companies.Queries;
using Lorrenix.Application.Invoices;
using Lorrenix.Application.Invoices.Commands;
using Lorrenix.Application.Invoices.DTOs;
using Lorrenix.Application.Invoices.Pdf;
using Lorrenix.Application.Invoices.Services;
using Lorrenix.Domain.Invoices;
using Lorrenix.Infrastructure.Presentation.ViewModels.Companies;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

public partial class InvoiceDetailViewModel : ViewModelBase
{
    [RelayCommand]
    private async Task AcceptAsync(CancellationToken ct)
    {
        // Clearing first means a message from an earlier failed attempt does not stay on screen
        // after this one succeeds.
        ErrorMessage = null;
        var result = await _sender.Send(new AcceptInvoiceCommand(Id), ct);
        if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }
        await ReloadAsync(ct);
    }

    [RelayCommand]
    private async Task RejectAsync(CancellationToken ct)
    {
        // Nothing is sent and ErrorMessage keeps its value unless the user confirms, because the
        // message is cleared only after the confirmation check.
        var confirm = await _dialog.ShowConfirmAsync("Rifiuta fattura",
            $"Vuoi rifiutare la fattura {Number}? L'operazione non è reversibile.",
            new DialogOptions { ButtonSet = DialogButtonSet.OkCancel, OkText = "Rifiuta", CancelText = "Annulla" }, ct);
        if (!confirm.Confirmed) return;
        ErrorMessage = null;
        var result = await _sender.Send(new RejectInvoiceCommand(Id), ct);
        if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }
        await ReloadAsync(ct);
    }

    [RelayCommand]
    private async Task CancelInvoiceAsync(CancellationToken ct)
    {
        var confirm = await _dialog.ShowConfirmAsync("Annulla fattura",
            $"Vuoi annullare la fattura {Number}? L'operazione non è reversibile.",
            new DialogOptions { ButtonSet = DialogButtonSet.OkCancel, OkText = "Annulla fattura", CancelText = "Indietro" }, ct);
        // As with rejection, a declined dialog returns before any state changes.
        if (!confirm.Confirmed) return;
        ErrorMessage = null;
        var result = await _sender.Send(new CancelInvoiceCommand(Id), ct);
        if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }
        await ReloadAsync(ct);
    }

    /// <summary>
    /// Every command here that changes the invoice ends with this reload of the same Id, so the
    /// screen shows what the handlers stored rather than local guesses.
    /// </summary>
    private async Task ReloadAsync(CancellationToken ct)
        => await LoadAsync(Id, ct);

    [RelayCommand]
    private async Task CopySendOutcomeAsync()
    {
        if (SendOutcomeText is null) return;
        // The clipboard is reached only through the main window of a classic desktop lifetime; in
        // any other lifetime, or with no clipboard, the command does nothing and shows no error.
        if (Avalonia.Application.Current?.ApplicationLifetime is Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime desktop
            && desktop.MainWindow is { } mainWindow)
        {
            var clipboard = TopLevel.GetTopLevel(mainWindow)?.Clipboard;
            if (clipboard is not null)
            {
                await clipboard.SetTextAsync(SendOutcomeText);
            }
        }
    }

    /// <summary>
    /// When ShouldMarkSent is false the result is a short saved notice with the channel if one is
    /// set; otherwise a full block of SDI details follows, each line written only when its value is
    /// not blank.
    /// </summary>
    private static string FormatSuccessOutcome(InvoiceSendOutcome o)
    {
        var sb = new System.Text.StringBuilder();
        if (!o.ShouldMarkSent)
        {
            sb.AppendLine("✓ Fattura salvata");
            if (!string.IsNullOrWhiteSpace(o.SenderKey))
                sb.AppendLine($"Canale: {o.SenderKey}");
            return sb.ToString().TrimEnd();
        }

        sb.AppendLine("✓ Fattura inviata con successo");
        sb.AppendLine();

        // The identifier prefers SdiIdentificativo, then ProgressiveId unless it is blank or
        // equals "UNKNOWN" in any casing. For example, an empty SdiIdentificativo with
        // ProgressiveId "unknown" gives null, so the pending-assignment line is written.
        var identifier = !string.IsNullOrWhiteSpace(o.SdiIdentificativo)
            ? o.SdiIdentificativo
            : (!string.IsNullOrWhiteSpace(o.ProgressiveId) && !string.Equals(o.ProgressiveId, "UNKNOWN", StringComparison.OrdinalIgnoreCase)
                ? o.ProgressiveId
                : null);

        if (identifier is not null)
            sb.AppendLine($"Identificativo SDI: {identifier}");
        else
            sb.AppendLine("Identificativo SDI: in attesa di assegnazione dallo SDI");

        if (!string.IsNullOrWhiteSpace(o.SdiStato))
            sb.AppendLine($"Stato SDI:          {o.SdiStato}{(o.IsTerminal ? " (definitivo)" : " (in lavorazione)")}");

        if (!string.IsNullOrWhiteSpace(o.SdiFileName))
            sb.AppendLine($"File:               {o.SdiFileName}");

        if (!string.IsNullOrWhiteSpace(o.SdiUpdatedAt))
            sb.AppendLine($"Aggiornato il:      {o.SdiUpdatedAt}");

        if (!string.IsNullOrWhiteSpace(o.SdiMessage))
            sb.AppendLine($"Messaggio:          {o.SdiMessage}");

        // TrimEnd drops the trailing newline left by the last AppendLine.
        return sb.ToString().TrimEnd();
    }

    /// <summary>
    /// Each error is set off by a blank line. An error whose description parses as an API
    /// validation payload with at least one item becomes a table; any other error is printed as its
    /// code and raw description.
    /// </summary>
    private static string FormatErrorOutcome(IReadOnlyList<Error> errors)
    {
        var sb = new System.Text.StringBuilder();
        sb.AppendLine("✗ Errore durante l'invio");

        foreach (var error in errors)
        {
            sb.AppendLine();

            if (TryParseApiValidationErrors(error.Description, out var apiHeader, out var apiItems) && apiItems.Count > 0)
            {
                sb.AppendLine($"[{error.Code}]  {apiHeader}  —  {apiItems.Count} {(apiItems.Count == 1 ? "errore" : "errori")}");
                sb.AppendLine();
                // Max is reached only when Count is above zero, so it never runs on an empty list.
                // Names "Data" and "Numero" give a width of 6, so "Data" is padded to six
                // characters and the separators line up, while the line number is left-aligned in
                // four.
                var nameWidth = apiItems.Max(i => i.ElementName.Length);
                foreach (var item in apiItems)
                    sb.AppendLine($"  Riga {item.Line,-4}  │  {item.ElementName.PadRight(nameWidth)}  │  {item.FriendlyMessage}");
            }
            else
            {
                sb.AppendLine($"[{error.Code}]");
                sb.AppendLine(error.Description);
            }
        }

        return sb.ToString().TrimEnd();
    }

    private static bool TryParseApiValidationErrors(string description, out string header, out IReadOnlyList<ApiValidationItem> items)
    {
        header = string.Empty;
        items = Array.Empty<ApiValidationItem>();

        try
        {
            using var doc = System.Text.Json.JsonDocument.Parse(description);
            if (!doc.RootElement.TryGetProperty("error", out var errorEl))
                return false;

            var errorText = errorEl.GetString() ?? string.Empty;
            var newlineIdx = errorText.IndexOf('\n');
            if (newlineIdx < 0)
            {
                // With no newline there is no item array, so the whole text becomes the header and
                // false is still returned.
                header = errorText;
                return false;
            }

            header = errorText[..newlineIdx].Trim();
            var jsonPart = errorText[(newlineIdx + 1)..].Trim();

            if (!jsonPart.StartsWith('['))
                return false;

            using var arr = System.Text.Json.JsonDocument.Parse(jsonPart);
            var parsed = new List<ApiValidationItem>();
            foreach (var item in arr.RootElement.EnumerateArray())
            {
                // A missing "line" gives 0 and a missing or null "message" gives an empty string,
                // so partial entries still produce an item.
                var line = item.TryGetProperty("line", out var lineEl) ? lineEl.GetInt32() : 0;
                var rawMsg = item.TryGetProperty("message", out var msgEl) ? msgEl.GetString() ?? "" : "";
                parsed.Add(ApiValidationItem.Parse(line, rawMsg));
            }

            items = parsed;
            return true;
        }
        catch
        {
            // Any exception, such as text that is not JSON, a non-string "error" or a "line" that
            // is not an integer, ends in false, so the caller falls back to printing the raw
            // description.
            return false;
        }
    }

    [RelayCommand]
    private async Task DownloadXmlAsync(CancellationToken ct)
    {
        ErrorMessage = null;

        string xml;
        // Without cached XmlContent the XML is generated by a command and the invoice is reloaded
        // afterwards, the same way PreviewXmlAsync handles it.
        if (XmlContent is null)
        {
            var xmlResult = await _sender.Send(new GenerateInvoiceXmlCommand(Id), ct);
            if (xmlResult.IsError) { ErrorMessage = xmlResult.FirstError.Description; return; }
            xml = xmlResult.Value;
            await ReloadAsync(ct);
        }
        else
        {
            xml = XmlContent;
        }

        try
        {
            // The Downloads folder under the user profile is used when it exists, otherwise the
            // Desktop; the Desktop is not checked, so a failed write lands in the catch below.
            var downloadsDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
            if (!Directory.Exists(downloadsDir))
                downloadsDir = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            // Each character invalid in a file name becomes '_'; a Number of "A/15" gives
            // "A_15_FatturaPA.xml". An existing file with that name is overwritten, and
            // Encoding.UTF8 writes a byte order mark.
            var safeName = string.Concat(Number.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));
            var filePath = Path.Combine(downloadsDir, $"{safeName}_FatturaPA.xml");
            await File.WriteAllTextAsync(filePath, xml, System.Text.Encoding.UTF8, ct);
            ErrorMessage = null;
            await _dialog.ShowConfirmAsync("XML salvato",
                $"Il file è stato salvato in:\n{filePath}",
                new DialogOptions { ButtonSet = DialogButtonSet.OkOnly }, ct);
        }
        catch (Exception ex)
        {
            // Every exception is caught here, including cancellation through ct and failures of
            // the confirmation dialog, and each is shown as a save error.
            ErrorMessage = $"Errore durante il salvataggio: {ex.Message}";
        }
    }

    /// <summary>
    /// N2 follows the current culture, so 1234.5 EUR reads "1.234,50 EUR" under Italian settings.
    /// </summary>
    private static string FormatMoney(MoneyDto m) => $"{m.Amount:N2} {m.Currency}";

    // ---- Bollo/Ritenuta edit helpers ----

    [RelayCommand]
    private void StartEditBolloRitenuta()
    {
        var dto = _currentDto;
        // With no loaded DTO both flags are false and the withholding fields below are emptied.
        EditApplyStamp = dto?.Stamp is not null;
        EditApplyWithholding = dto?.WithholdingTax is not null;

        var wh = dto?.WithholdingTax;
        if (wh is not null)
        {
            // The option is matched by the enum name as text; when none matches the type stays
            // null and SaveBolloRitenutaAsync refuses to save until one is picked. The rate is
            // written as invariant "F2", so 20 becomes "20.00".
            EditWithholdingType = WithholdingTypeOption.All.FirstOrDefault(o => o.Value == wh.Type.ToString());
            EditWithholdingRate = wh.Rate.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
            EditWithholdingReason = wh.PaymentReason ?? string.Empty;
        }
        else
        {
            EditWithholdingType = null;
            EditWithholdingRate = string.Empty;
            EditWithholdingReason = string.Empty;
        }

        BolloRitenutaError = null;
        IsEditingBolloRitenuta = true;
    }

    [RelayCommand]
    private void CancelEditBolloRitenuta() => IsEditingBolloRitenuta = false;

    [RelayCommand]
    private async Task SaveBolloRitenutaAsync(CancellationToken ct)
    {
        BolloRitenutaError = null;

        // 1. Save stamp
        var stampResult = await _sender.Send(
            new SetInvoiceStampCommand(Id, EditApplyStamp ? 2.00m : null), ct);
        if (stampResult.IsError) { BolloRitenutaError = stampResult.FirstError.Description; return; }

        // 2. Save withholding tax
        if (EditApplyWithholding)
        {
            if (EditWithholdingType is null)
            { BolloRitenutaError = "Selezionare il tipo di ritenuta."; return; }

            // A decimal comma is read as a point, and the "F2" invariant text written by
            // StartEditBolloRitenuta reads back unchanged. For example, "20,5" and "20.50" both
            // read as 20.5.
            if (!decimal.TryParse(EditWithholdingRate?.Replace(',', '.'), System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out var rate))
            { BolloRitenutaError = "Aliquota ritenuta non valida."; return; }

            var wtResult = await _sender.Send(
                new SetInvoiceWithholdingTaxCommand(Id, EditWithholdingType.Value, null, rate,
                    string.IsNullOrWhiteSpace(EditWithholdingReason) ? null : EditWithholdingReason.Trim()), ct);
            if (wtResult.IsError) { BolloRitenutaError = wtResult.FirstError.Description; return; }
        }
        else
        {
            // When the withholding box is unticked, a command with every optional value null is
            // sent.
            var wtResult = await _sender.Send(
                new SetInvoiceWithholdingTaxCommand(Id, (string?)null, null, null, (string?)null), ct);
            if (wtResult.IsError) { BolloRitenutaError = wtResult.FirstError.Description; return; }
        }

        // The panel closes only after both commands succeed.
        IsEditingBolloRitenuta = false;
        await ReloadAsync(ct);
    }

    // ---- Rivalsa edit helpers ----

    [RelayCommand]
    private void StartEditRivalsa()
    {
        var dto = _currentDto;
        EditApplyRivalsa = dto?.Rivalsa is not null;

        var rv = dto?.Rivalsa;
        if (rv is not null)
        {
            // The cassa type is matched by code and the rate is written as invariant "F1", so 4
            // becomes "4.0"; a VAT rate with no matching option falls back to the 22 option.
            EditRivalsaTipoCassa = RivalsaTipoCassaOption.All.FirstOrDefault(o => o.Code == rv.TipoCassa);
            EditRivalsaRate = rv.Rate.ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
            var vatOpt = ItalianVatConstants.Rates.FirstOrDefault(r => r.Rate == rv.VatRate)
                         ?? ItalianVatConstants.Rates.First(r => r.Rate == 22m);
            EditRivalsaVatRate = vatOpt;
            EditRivalsaSubjectToWt = rv.SubjectToWithholding;
        }
        else
        {
            // A new rivalsa starts as TC22 at 4 with VAT 22 and subject to withholding.
            EditRivalsaTipoCassa = RivalsaTipoCassaOption.All.FirstOrDefault(o => o.Code == "TC22");
            EditRivalsaRate = "4";
            EditRivalsaVatRate = ItalianVatConstants.Rates.First(r => r.Rate == 22m);
            EditRivalsaSubjectToWt = true;
        }

        RivalsaError = null;
        IsEditingRivalsa = true;
    }

    [RelayCommand]
    private void CancelEditRivalsa() => IsEditingRivalsa = false;

    [RelayCommand]
    private async Task SaveRivalsaAsync(CancellationToken ct)
    {
        RivalsaError = null;

        if (!EditApplyRivalsa)
        {
            // Removing the rivalsa sends nulls with a VAT rate of 0 and false.
            var clearResult = await _sender.Send(
                new SetInvoiceRivalsaCommand(Id, null, null, null, 0m, false), ct);
            if (clearResult.IsError) { RivalsaError = clearResult.FirstError.Description; return; }
        }
        else
        {
            if (EditRivalsaTipoCassa is null)
            { RivalsaError = "Selezionare il tipo cassa previdenziale."; return; }

            // The rate is parsed like the withholding rate, with a decimal comma read as a point.
            if (!decimal.TryParse(EditRivalsaRate?.Replace(',', '.'), System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out var rate))
            { RivalsaError = "Aliquota rivalsa non valida."; return; }

            var vatRate         = EditRivalsaVatRate.Rate;
            var rivalsaResult = await _sender.Send(
                new SetInvoiceRivalsaCommand(Id, EditRivalsaTipoCassa.Code, rate, null, vatRate, EditRivalsaSubjectToWt), ct);
            if (rivalsaResult.IsError) { RivalsaError = rivalsaResult.FirstError.Description; return; }
        }

        IsEditingRivalsa = false;
        await ReloadAsync(ct);
    }

    // ---- Back-calculate from net payable ----

    [RelayCommand]
    private void StartEditFromNetPayable()
    {
        // The field starts from the current net payable as invariant "F2" text, or empty when no
        // DTO is loaded.
        EditTargetNetPayable      = _currentDto?.NetPayable.Amount.ToString("F2", System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
        FromNetPayableError       = null;
        IsEditingFromNetPayable   = true;
    }

    [RelayCommand]
    private void CancelEditFromNetPayable() => IsEditingFromNetPayable = false;

    [RelayCommand]
    private async Task CalculateFromNetPayableAsync(CancellationToken ct)
    {
        FromNetPayableError = null;

        // Input is parsed with the invariant culture first, without thousands separators, so
        // "1000.00" is read with a point decimal in any locale. The current culture is tried only
        // if that fails, so "1000,50" reads as the Italian culture expects.
        if (!decimal.TryParse(EditTargetNetPayable, System.Globalization.NumberStyles.Any & ~System.Globalization.NumberStyles.AllowThousands,
                System.Globalization.CultureInfo.InvariantCulture, out var targetNet)
            && !decimal.TryParse(EditTargetNetPayable, System.Globalization.NumberStyles.Any,
                System.Globalization.CultureInfo.CurrentCulture, out targetNet))
        { FromNetPayableError = "Importo non valido. Inserisci un numero (es. 1000.00)."; return; }

        // The handler returns the rescaled invoice, so the screen is filled straight from that
        // result instead of being reloaded.
        var result = await _sender.Send(new ScaleInvoiceLinesCommand(Id, targetNet), ct);
        if (result.IsError) { FromNetPayableError = result.FirstError.Description; return; }

        IsEditingFromNetPayable = false;
        PopulateFrom(result.Value);
    }

    [RelayCommand]
    private async Task PreviewXmlAsync(CancellationToken ct)
    {
        ErrorMessage = null;

        // Get or generate XML
        string xml;
        if (XmlContent is null)
        {
            var xmlResult = await _sender.Send(new GenerateInvoiceXmlCommand(Id), ct);
            if (xmlResult.IsError) { ErrorMessage = xmlResult.FirstError.Description; return; }
            xml = xmlResult.Value;
            await ReloadAsync(ct); // refresh XmlContent in the VM
        }
        else
        {
            xml = XmlContent;
        }

        // Transform to HTML
        var htmlResult = _htmlService.TransformToHtml(xml);
        // A failed HTML transform sets ErrorMessage and no preview opens.
        if (htmlResult.IsError) { ErrorMessage = htmlResult.FirstError.Description; return; }

        // Get company info for PDF export
        var companyResult = await _sender.Send(new GetCompanyQuery(), ct);
        // A failed company query is ignored; the preview still opens with a null company in the
        // PDF context.
        var company = companyResult.IsError ? null : companyResult.Value;

        // Show preview
        var ctx = new FatturaPdfContext(_currentDto, company);
        _previewService.ShowPreview(htmlResult.Value, ctx);
    }
}
