/*
 * Turns the PrivacyPolicyPdfData it is given into an A4 privacy notice and consent form, returned
 * as PDF bytes. Generate defines one page template and hands its header and content areas to
 * RenderHeader and RenderContent, while the footer shows page numbering. QuestPDF splits
 * overflowing content onto more pages and repeats that header and footer on each one. The content
 * area prints the notice text, then a consent table for active items only, marking each row from
 * any decision with a matching ItemId, and ends with a date and signature block.
 */
using Lorrenix.Application.Privacy;
using Lorrenix.Application.Privacy.DTOs;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
// ConsentDecisionInput è nel namespace Application.Privacy.DTOs — già importato tramite "using Lorrenix.Application.Privacy.DTOs"

namespace Lorrenix.Infrastructure.Invoice.Xml.Services;

/// <summary>
/// Keeps no per-call state, so one instance can serve any number of Generate calls.
/// </summary>
public sealed class PrivacyPolicyPdfService : IPrivacyPolicyPdfGenerator
{
    // Colori
    private const string ColPrimary = "#1B3A6B";
    /// <summary>
    /// Gray is used for secondary text, border for row and header dividers, and alt for every
    /// second table row.
    /// </summary>
    private const string ColGray    = "#6B7280";
    private const string ColBorder  = "#DDE3EC";
    private const string ColAlt     = "#F7F8FA";

    /// <summary>
    /// Builds and renders the whole document in one call.
    /// </summary>
    public byte[] Generate(PrivacyPolicyPdfData data)
    {
        // QuestPDF needs a licence type set before it renders; this global static is assigned
        // again on each call.
        QuestPDF.Settings.License = LicenseType.Community;

        return Document.Create(doc =>
        {
            doc.Page(page =>
            {
                page.Size(PageSizes.A4);
                page.MarginHorizontal(2, Unit.Centimetre);
                page.MarginTop(2, Unit.Centimetre);
                page.MarginBottom(2, Unit.Centimetre);
                page.DefaultTextStyle(ts => ts
                    .FontFamily("Arial")
                    .FontSize(10)
                    .FontColor("#1A1A2E"));

                page.Header().Element(c => RenderHeader(c, data));
                page.Content().PaddingTop(14).Element(c => RenderContent(c, data));
                // Page numbers are filled in by QuestPDF during layout, giving text like "Pagina 2
                // di 3".
                page.Footer().AlignCenter().Text(t =>
                {
                    t.Span("Pagina ").FontSize(8).FontColor(ColGray);
                    t.CurrentPageNumber().FontSize(8).FontColor(ColGray);
                    t.Span(" di ").FontSize(8).FontColor(ColGray);
                    t.TotalPages().FontSize(8).FontColor(ColGray);
                });
            });
        }).GeneratePdf();
    }

    // ── Intestazione ──────────────────────────────────────────────────────────

    private static void RenderHeader(IContainer c, PrivacyPolicyPdfData data)
    {
        c.BorderBottom(1).BorderColor(ColBorder).PaddingBottom(10).Column(col =>
        {
            col.Item()
                .Text("INFORMATIVA SUL TRATTAMENTO DEI DATI PERSONALI")
                .FontSize(14).Bold().FontColor(ColPrimary);

            col.Item()
                .Text("ai sensi dell'art. 13 del Regolamento UE 2016/679 (GDPR)")
                .FontSize(9).FontColor(ColGray);

            // The VAT number is appended only inside this line, so a VAT id without a company name
            // is never printed.
            if (!string.IsNullOrWhiteSpace(data.CompanyName))
                col.Item().PaddingTop(6).Text(t =>
                {
                    t.Span("Titolare del trattamento: ").FontSize(9).Bold();
                    t.Span(data.CompanyName).FontSize(9);
                    if (!string.IsNullOrWhiteSpace(data.CompanyVatId))
                        t.Span($" — P.IVA {data.CompanyVatId}").FontSize(9).FontColor(ColGray);
                });

            // The trim drops separators left by a missing part: address "Via Roma 1" with no city
            // gives "Via Roma 1, " and prints "Via Roma 1", while a city alone gives ", Milano"
            // and prints "Milano".
            if (!string.IsNullOrWhiteSpace(data.CompanyAddress) || !string.IsNullOrWhiteSpace(data.CompanyCity))
                col.Item().Text(
                    $"{data.CompanyAddress}, {data.CompanyCity}".Trim(',', ' '))
                    .FontSize(9).FontColor(ColGray);

            if (!string.IsNullOrWhiteSpace(data.CompanyEmail))
                col.Item().Text($"Contatto: {data.CompanyEmail}")
                    .FontSize(9).FontColor(ColGray);

            // The "/" in the format is the current culture's date separator, since no format
            // provider is passed.
            if (data.PolicyVersionDate.HasValue)
                col.Item().PaddingTop(4)
                    .Text($"Versione del: {data.PolicyVersionDate.Value:dd/MM/yyyy}")
                    .FontSize(9).Italic().FontColor(ColGray);
        });
    }

    // ── Contenuto ─────────────────────────────────────────────────────────────

    private static void RenderContent(IContainer c, PrivacyPolicyPdfData data)
    {
        c.Column(col =>
        {
            // Testo principale della privacy
            if (!string.IsNullOrWhiteSpace(data.PrivacyNoticeText))
                col.Item().PaddingBottom(14).Text(txt =>
                {
                    // For text with "\r\n" endings, the leftover "\r" is removed by Trim, and a
                    // line holding only "\r" counts as blank, so paragraph gaps are kept as empty
                    // lines.
                    foreach (var riga in data.PrivacyNoticeText.Split('\n'))
                    {
                        if (string.IsNullOrWhiteSpace(riga))
                            txt.EmptyLine();
                        else
                            txt.Line(riga.Trim()).FontSize(10);
                    }
                });

            var activeItems = data.Items.Where(i => i.IsActive).ToList();
            // This return leaves the whole column lambda, so with no active items the consent
            // heading, the table and the signature block are all left out.
            if (activeItems.Count == 0)
                return;

            col.Item()
                .Text("CONSENSI RICHIESTI")
                .FontSize(11).Bold().FontColor(ColPrimary);

            col.Item()
                .PaddingTop(6)
                .Text("Di seguito i trattamenti per i quali è richiesto il Suo consenso esplicito ai sensi dell'art. 7 GDPR:")
                .FontSize(9).FontColor(ColGray);

            col.Item().PaddingTop(10).Table(table =>
            {
                // The two fixed columns take 55 and 80 points, and the rest of the width is split
                // 3:5 between title and description.
                table.ColumnsDefinition(cols =>
                {
                    cols.RelativeColumn(3);
                    cols.RelativeColumn(5);
                    cols.ConstantColumn(55);
                    cols.ConstantColumn(80);
                });

                // Intestazione tabella
                table.Header(h =>
                {
                    // Table header cells are repeated at the top of each page when the table spans
                    // more than one page.
                    h.Cell().Background(ColPrimary).Padding(6).Text("Finalità")
                        .FontSize(9).Bold().FontColor("#FFFFFF");
                    h.Cell().Background(ColPrimary).Padding(6).Text("Descrizione")
                        .FontSize(9).Bold().FontColor("#FFFFFF");
                    h.Cell().Background(ColPrimary).Padding(6).AlignCenter().Text("Obbl.")
                        .FontSize(8).Bold().FontColor("#FFFFFF");
                    h.Cell().Background(ColPrimary).Padding(6).AlignCenter().Text("Consenso")
                        .FontSize(8).Bold().FontColor("#FFFFFF");
                });

                // Rows alternate, starting with white: the first row is white, the second uses
                // ColAlt, and so on.
                bool alt = false;
                foreach (var item in activeItems)
                {
                    var bg = alt ? ColAlt : "#FFFFFF";
                    alt = !alt;
                    
                    // Decisions may be null. If several decisions share an ItemId, the first one
                    // wins. With no match, granted stays null.
                    var decision = data.Decisions?.FirstOrDefault(d => d.ItemId == item.Id);
                    bool? granted = decision?.Granted;

                    table.Cell().Background(bg).BorderBottom(1).BorderColor(ColBorder)
                        .Padding(6).Text(item.Title).FontSize(9).Bold();

                    table.Cell().Background(bg).BorderBottom(1).BorderColor(ColBorder)
                        .Padding(6).Text(item.Description).FontSize(9);

                    table.Cell().Background(bg).BorderBottom(1).BorderColor(ColBorder)
                        .Padding(6).AlignCenter().Text(item.IsMandatory ? "Sì" : "No").FontSize(9);

                    table.Cell().Background(bg).BorderBottom(1).BorderColor(ColBorder)
                        .Padding(6).Column(c2 =>
                        {
                            // A true decision ticks only the first box and a false decision ticks
                            // only the second. A null decision leaves both boxes empty for a
                            // handwritten choice.
                            c2.Item().Text((granted == true ? "☑ " : "□ ") + "Acconsento").FontSize(8);
                            c2.Item().Text((granted == false ? "☑ " : "□ ") + "Non acconsento").FontSize(8);
                        });
                }
            });

            // Firma e data
            string dateStr = data.ConsentDate.HasValue ? data.ConsentDate.Value.ToString("dd/MM/yyyy") : "____________________";
            // When ConsentDate is missing, a blank line is printed in its place so the date can be
            // written by hand.
            col.Item().PaddingTop(20).Column(sig =>
            {
                sig.Item()
                    .Text($"Data: {dateStr}    Firma: _________________________________")
                    .FontSize(10);

                // The patient line is added only when a non-blank name is given.
                if (!string.IsNullOrWhiteSpace(data.PatientName))
                    sig.Item().PaddingTop(4)
                        .Text($"Paziente: {data.PatientName}").FontSize(9).FontColor(ColGray);
            });
        });
    }
}
