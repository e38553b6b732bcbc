/*
 * Turns a patient's access-audit entries into a single A4 PDF and returns its bytes, using
 * QuestPDF's fluent API. Render sets the page size, margins and default text style. It then hands
 * the watermark, header, table body and page-numbered footer to separate static helpers. The
 * header shows the display name, the number of entries and the generation time. The body lists the
 * entries newest first in a four-column table with alternating row shading, and MapAction
 * translates each action type into a label.
 */
using System.Globalization;
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Domain.Privacy;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace Lorrenix.Infrastructure.Invoice.Xml.Templates.PatientRecord;

internal sealed class PatientAuditLogPdfTemplate
{
    /// <summary>
    /// In the timestamp format, '/' and ':' are culture-dependent separators, so this culture
    /// decides which characters are printed.
    /// </summary>
    private static readonly CultureInfo It = new("it-IT");

    private const string ColPrimary = "#1B3A6B";
    private const string ColGray    = "#6B7280";
    private const string ColRowAlt  = "#F7F8FA";
    private const string ColWhite   = "#FFFFFF";
    private const string ColBorder  = "#DDE3EC";
    private const string ColText    = "#1A1A2E";

    /// <summary>
    /// An empty list still yields a document: the header reports 0 events and the body shows a
    /// placeholder message instead of a table.
    /// </summary>
    public byte[] Render(IReadOnlyList<AuditEntryDto> entries, string patientDisplayName)
    {
        return Document.Create(doc =>
        {
            doc.Page(page =>
            {
                page.Size(PageSizes.A4);
                page.MarginHorizontal(1.8f, Unit.Centimetre);
                page.MarginTop(1.5f, Unit.Centimetre);
                page.MarginBottom(2.0f, Unit.Centimetre);
                page.DefaultTextStyle(ts => ts.FontFamily("Arial").FontSize(9).FontColor(ColText));

                // The background layer is painted beneath the content, so the watermark appears
                // behind the table on every page.
                page.Background().Element(DrawWatermark);
                page.Header().Element(c => RenderHeader(c, patientDisplayName, entries.Count));
                page.Content().PaddingTop(14).Element(c => RenderContent(c, entries));
                // QuestPDF fills in CurrentPageNumber and TotalPages at layout time, so the footer
                // reads like "Pagina 2 di 5".
                page.Footer().AlignCenter().Text(t =>
                {
                    t.Span("LOG ACCESSI – Art. 15 GDPR – Pagina ").FontSize(7.5f).FontColor(ColGray);
                    t.CurrentPageNumber().FontSize(7.5f).FontColor(ColGray);
                    t.Span(" di ").FontSize(7.5f).FontColor(ColGray);
                    t.TotalPages().FontSize(7.5f).FontColor(ColGray);
                });
            });
        }).GeneratePdf();
    }

    // ── Watermark ────────────────────────────────────────────────────────────

    private static void DrawWatermark(IContainer c)
    {
        // The fixed 500-point width gives the rotated text a bounded box, and the outer alignment
        // keeps that box centred on the page.
        c.AlignCenter().AlignMiddle()
         .Width(500)
         .Rotate(-45)
         .AlignCenter()
         .Text("CONFIDENZIALE").FontSize(72).Bold().FontColor("#F2BFBF");
    }

    // ── Header ───────────────────────────────────────────────────────────────

    private static void RenderHeader(IContainer c, string patientDisplayName, int total)
    {
        // The name takes all the width the right-aligned info column leaves, because that column
        // is auto-sized to its text.
        c.BorderBottom(2).BorderColor(ColPrimary).PaddingBottom(10).Column(col =>
        {
            col.Item().Text("REGISTRO ACCESSI AI DATI SANITARI – Art. 15 GDPR")
                .FontSize(8).Bold().FontColor(ColPrimary).LetterSpacing(0.05f);

            col.Item().PaddingTop(4).Row(row =>
            {
                row.RelativeItem().Text(patientDisplayName)
                    .FontSize(16).Bold().FontColor(ColPrimary);

                row.AutoItem().AlignRight().Column(info =>
                {
                    info.Item().Text($"Totale eventi: {total}").FontSize(8).FontColor(ColGray);
                    // No format provider is passed here, so this uses the current culture and the
                    // machine's local clock at render time.
                    info.Item().Text($"Generato il: {DateTimeOffset.Now:dd/MM/yyyy HH:mm}").FontSize(8).FontColor(ColGray);
                });
            });

            col.Item().PaddingTop(4).Text(
                "Documento generato ai sensi dell'Art. 15 del Regolamento (UE) 2016/679 (GDPR). " +
                "Contiene la cronologia degli accessi ai dati sanitari dell'interessato.")
                .FontSize(7.5f).FontColor(ColGray).Italic();
        });
    }

    // ── Content ───────────────────────────────────────────────────────────────

    private static void RenderContent(IContainer c, IReadOnlyList<AuditEntryDto> entries)
    {
        // Without this early return, an empty list would render a table holding only its header
        // row.
        if (entries.Count == 0)
        {
            c.AlignCenter().Text("Nessun accesso registrato.").FontColor(ColGray).Italic();
            return;
        }

        c.Table(table =>
        {
            table.ColumnsDefinition(cols =>
            {
                // The fixed first column fits the two-line timestamp. The other three columns
                // share the remaining width in a 2.5 : 1.8 : 2.5 ratio, so out of 6.8 parts "Note"
                // gets about 37%.
                cols.ConstantColumn(100);
                cols.RelativeColumn(2.5f);
                cols.RelativeColumn(1.8f);
                cols.RelativeColumn(2.5f);
            });

            table.Header(h =>
            {
                static void DefaultHeaderCell(string text, ref TableCellDescriptor a)
                {
                    a.Cell().Background("#EEF3FA").BorderBottom(1.5f).BorderColor(ColBorder)
                        .Padding(5).PaddingLeft(6)
                        .Text(text).Bold().FontSize(8f).FontColor(ColPrimary);
                }

                // The four header cells are added in the same order as the column definitions and
                // the body cells.
                DefaultHeaderCell("Data / Ora", ref h);
                DefaultHeaderCell("Azione", ref h);
                DefaultHeaderCell("Operatore", ref h);
                DefaultHeaderCell("Note", ref h);
            });

            // Indexes are taken after sorting, so the shading follows the displayed order. The
            // newest entry (index 0) is white, the next one is alternate, and so on.
            foreach (var (entry, rowIndex) in entries.OrderByDescending(e => e.OccurredAt).Select((e, i) => (e, i)))
            {
                var bg = rowIndex % 2 == 0 ? ColWhite : ColRowAlt;

                // Every call appends the next cell, and the table fills cells left to right. The
                // four calls below therefore form one row, and their order must match the headers.
                static IContainer DefaultBodyCell(ref TableDescriptor tableDescriptor, ref string bg)
                {
                    return tableDescriptor.Cell().Background(bg).BorderBottom(0.5f).BorderColor(ColBorder)
                        .Padding(4).PaddingLeft(6);
                }

                DefaultBodyCell(ref table, ref bg)
                    .Text(entry.OccurredAt.LocalDateTime.ToString("dd/MM/yyyy\nHH:mm", It)).FontSize(8f);

                DefaultBodyCell(ref table, ref bg)
                    .Text(MapAction(entry.Action)).FontSize(8f);

                DefaultBodyCell(ref table, ref bg)
                    .Text(entry.OperatorName ?? "—").FontSize(8f);

                DefaultBodyCell(ref table, ref bg)
                    .Text(entry.Notes ?? "—").FontSize(7.5f).FontColor(ColGray);
            }
        });
    }

    // ── Helpers ───────────────────────────────────────────────────────────────

    private static string MapAction(AuditActionType action) => action switch
    {
        AuditActionType.PatientFileOpened     => "Apertura cartella clinica",
        AuditActionType.PatientFileViewed     => "Consultazione cartella",
        AuditActionType.PatientFileUpdated    => "Aggiornamento cartella",
        AuditActionType.PatientFileExported   => "Export PDF cartella",
        AuditActionType.PatientFilePrinted    => "Stampa cartella",
        AuditActionType.PatientFileClosed     => "Chiusura cartella",
        AuditActionType.PatientFileArchived   => "Archiviazione cartella",
        AuditActionType.ClinicalEpisodeOpened => "Apertura episodio clinico",
        AuditActionType.ClinicalEpisodeClosed => "Chiusura episodio clinico",
        AuditActionType.ConsentCollected      => "Raccolta consenso",
        AuditActionType.AccessReportGenerated => "Generazione report accessi",
        _                                     => action.ToString()
    };
}
