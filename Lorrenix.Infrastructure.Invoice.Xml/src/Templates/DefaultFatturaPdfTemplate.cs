/*
 * Renders an invoice context into one PDF byte array with QuestPDF, laid out as A4 pages with a
 * header, a content column and a "Pagina X di Y" footer. Render sets up the page and hands the
 * header and content slots to ComposeHeader and ComposeContent, and these call one private
 * composer per section. The VAT summary, payments, withholding tax and flat-rate notice sections
 * are added only when the invoice data calls for them. All composers read the same context, the
 * shared palette constants and the it-IT culture, so amounts look the same everywhere. Supplier
 * details come from the company settings when present and otherwise from the invoice's supplier
 * snapshot, and enum values are mapped to Italian labels, falling back to the enum name.
 */
using System.Globalization;
using Lorrenix.Application.Invoices.DTOs;
using Lorrenix.Application.Invoices.Pdf;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.ValueObjects;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace Lorrenix.Infrastructure.Invoice.Xml.Templates;

/// <summary>
/// Default PDF rendering of an invoice, produced with
/// QuestPDF and designed for A4 portrait (210 × 297 mm).
/// <para>
/// Colour palette (print-safe):
/// <list type="table">
/// <item><term>#1B3A6B</term><description>Primary (navy blue) — headings, totals</description></item>
/// <item><term>#4A7AB5</term><description>Secondary (medium blue) — accents, table header</description></item>
/// <item><term>#EEF3FA</term><description>Tertiary background — tinted sections</description></item>
/// <item><term>#6B7280</term><description>Gray — secondary text, footer</description></item>
/// </list>
/// </para>
/// </summary>
public sealed class DefaultFatturaPdfTemplate : IFatturaPdfTemplate
{
    // -------------------------------------------------------------------------
    // Colour palette (hex strings)
    // -------------------------------------------------------------------------
    private const string ColPrimary   = "#1B3A6B";
    private const string ColSecondary = "#4A7AB5";
    private const string ColHeaderBg  = "#EEF3FA";
    private const string ColGray      = "#6B7280";
    /// <summary>
    /// Row striping, table rules and white text or backgrounds use these three; the documented
    /// palette above does not list them.
    /// </summary>
    private const string ColRowAlt    = "#F7F8FA";
    private const string ColBorder    = "#DDE3EC";
    private const string ColWhite     = "#FFFFFF";

    /// <summary>
    /// Shared formatting culture: it-IT uses a comma as the decimal separator and a dot as the
    /// group separator, so FormatDecimal(1234.5m) yields "1.234,50".
    /// </summary>
    private static readonly CultureInfo It = new("it-IT");

    /// <inheritdoc />
    public string Name => "default";

    /// <inheritdoc />
    public byte[] Render(FatturaPdfContext ctx)
    {
        // This is QuestPDF's process-wide static setting, assigned before any document is built,
        // so it applies to every QuestPDF document generated in the process and not only to this
        // one.
        QuestPDF.Settings.License = LicenseType.Community;

        // One doc.Page call defines a single page template, and QuestPDF flows the content over as
        // many physical pages as it needs; GeneratePdf returns the finished file in memory.
        return Document
            .Create(doc =>
            {
                doc.Page(page =>
                {
                    page.Size(PageSizes.A4);
                    // 1.8 cm on each side leaves 210 − 36 = 174 mm, about 493 points, for the
                    // header, content and footer; the table column widths below are fitted into
                    // that width.
                    page.MarginHorizontal(1.8f, Unit.Centimetre);
                    page.MarginTop(1.5f, Unit.Centimetre);
                    page.MarginBottom(2.0f, Unit.Centimetre);

                    // Applies to every text that does not override it; sizes are in points.
                    page.DefaultTextStyle(ts =>
                        ts.FontFamily("Arial")
                          .FontSize(9)
                          .FontColor("#1A1A2E"));

                    // The header is drawn on every page, so the logo and supplier block repeat;
                    // ctx is captured by the lambda.
                    page.Header().Element(c => ComposeHeader(c, ctx));
                    // The 14-point top padding keeps the content clear of the header's bottom
                    // rule.
                    page.Content().PaddingTop(14).Element(c => ComposeContent(c, ctx));
                    // CurrentPageNumber and TotalPages are filled in at generation time, so the
                    // third of five pages reads "Pagina 3 di 5".
                    page.Footer().AlignCenter().Text(t =>
                    {
                        t.Span("Pagina ").FontSize(8).FontColor(ColGray);
                        t.CurrentPageNumber()  .FontSize(8).FontColor(ColGray);
                        t.Span(" di ")         .FontSize(8).FontColor(ColGray);
                        t.TotalPages()         .FontSize(8).FontColor(ColGray);
                    });
                });
            })
            .GeneratePdf();
    }

    // -------------------------------------------------------------------------
    // Header
    // -------------------------------------------------------------------------

    private static void ComposeHeader(IContainer c, FatturaPdfContext ctx)
    {
        // A 2-point navy rule closes the header; the row holds a logo slot on the left, and the
        // supplier block takes all remaining width.
        c.BorderBottom(2f).BorderColor(ColPrimary)
         .PaddingBottom(10)
         .Row(row =>
         {
             // Logo or spacer
             var logoPath = ResolveLogoPath(ctx.Company?.LogoUri);
             // When no logo file resolves, an 8-point gap replaces the 110-point slot, so the
             // supplier block gets more width.
             if (logoPath is not null)
             {
                 // FitArea scales the image to fit inside 110 points wide and at most 60 high.
                 row.ConstantItem(110)
                    .MaxHeight(60)
                    .Image(logoPath)
                    .FitArea();
             }
             else
             {
                 row.ConstantItem(8);
             }

             // Right-aligned supplier block
             row.RelativeItem().Column(col =>
             {
                 // The name can be an empty string when neither company settings nor a supplier
                 // snapshot is available; the row is still emitted.
                 col.Item().AlignRight()
                    .Text(GetSupplierName(ctx))
                    .FontSize(14).Bold().FontColor(ColPrimary);

                 // GetSupplierLines is a lazy iterator, enumerated here exactly once; each yielded
                 // string becomes its own right-aligned gray line.
                 foreach (var line in GetSupplierLines(ctx))
                     col.Item().AlignRight()
                        .Text(line)
                        .FontSize(8).FontColor(ColGray);
             });
         });
    }

    // -------------------------------------------------------------------------
    // Page content
    // -------------------------------------------------------------------------

    private static void ComposeContent(IContainer c, FatturaPdfContext ctx)
    {
        // Sections are stacked in a fixed order. The header block, line table and totals are
        // always drawn, even for an invoice with no lines, in which case the table shows only its
        // header.
        c.Column(col =>
        {
            col.Item().Element(ct => DocumentAndCustomerBlock(ct, ctx));
            col.Item().PaddingTop(14).Element(ct => LinesSection(ct, ctx));
            // An empty VatSummaries list skips the whole section, including its title bar.
            if (ctx.Invoice.VatSummaries.Count > 0)
                col.Item().PaddingTop(10).Element(ct => VatSummarySection(ct, ctx));
            col.Item().PaddingTop(10).Element(ct => TotalsBlock(ct, ctx));
            if (ctx.Invoice.Payments.Count > 0)
                col.Item().PaddingTop(12).Element(ct => PaymentsSection(ct, ctx));
            // Withholding tax also appears as a row in TotalsBlock; this adds the detailed block
            // with type, reason and rate.
            if (ctx.Invoice.WithholdingTax is not null)
                col.Item().PaddingTop(8).Element(ct => WithholdingRow(ct, ctx));
            // Exact, case-sensitive comparison with "FlatRate"; a null company, supplier info or
            // regime leaves the disclaimer out.
            if (ctx.Company?.SupplierInfo?.TaxRegime == "FlatRate")
                col.Item().PaddingTop(14).Element(ct => ForfettarioDisclaimer(ct));
        });
    }

    // -------------------------------------------------------------------------
    // Document + customer info
    // -------------------------------------------------------------------------

    private static void DocumentAndCustomerBlock(IContainer c, FatturaPdfContext ctx)
    {
        var inv  = ctx.Invoice;
        var cust = inv.Customer;

        // Both boxes are RelativeItems with the default weight, so they share the width equally
        // around the 14-point gap.
        c.Row(row =>
        {
            // ── Document box ────────────────────────────────────────────────
            row.RelativeItem()
               .Background(ColHeaderBg)
               .Border(1).BorderColor(ColBorder)
               .Padding(10)
               .Column(col =>
               {
                   col.Item().Text("FATTURA")
                      .FontSize(16).Bold().FontColor(ColPrimary);

                   col.Item().PaddingTop(6).Row(r =>
                   {
                       r.RelativeItem().Column(lc =>
                       {
                           lc.Item().Text("Numero").FontColor(ColGray).FontSize(7.5f);
                           lc.Item().Text(inv.Number).Bold().FontSize(11);
                       });
                       r.RelativeItem().Column(lc =>
                       {
                           lc.Item().Text("Data").FontColor(ColGray).FontSize(7.5f);
                           lc.Item().Text(inv.IssueDate.ToString("dd/MM/yyyy")).Bold();
                       });
                   });

                   col.Item().PaddingTop(5).Row(r =>
                   {
                       r.RelativeItem().Column(lc =>
                       {
                           lc.Item().Text("Tipo").FontColor(ColGray).FontSize(7.5f);
                           // Types without a mapping show their enum name; see MapInvoiceType.
                           lc.Item().Text(MapInvoiceType(inv.Type));
                       });
                       r.RelativeItem().Column(lc =>
                       {
                           lc.Item().Text("Valuta").FontColor(ColGray).FontSize(7.5f);
                           lc.Item().Text(inv.Currency);
                       });
                   });

                   // Shown only when the description has some non-whitespace text.
                   if (!string.IsNullOrWhiteSpace(inv.Description))
                   {
                       col.Item().PaddingTop(5)
                          .Text(inv.Description)
                          .Italic().FontSize(8).FontColor(ColGray);
                   }
               });

            row.ConstantItem(14);

            // ── Bill To box ─────────────────────────────────────────────────
            row.RelativeItem()
               .Border(1).BorderColor(ColBorder)
               .Padding(10)
               .Column(col =>
               {
                   col.Item().Text("DESTINATARIO")
                      .Bold().FontSize(7.5f).FontColor(ColGray);

                   // With no customer, a dash is shown and the return ends the lambda early, so
                   // none of the customer fields are read.
                   if (cust is null)
                   {
                       col.Item().Text("—").FontColor(ColGray);
                       return;
                   }

                   col.Item().PaddingTop(3)
                      .Text(cust.DisplayName)
                      .Bold().FontSize(11).FontColor(ColPrimary);

                   // BuildPartyAddress returns an empty string when every address part is missing,
                   // and then no address line is added.
                   var addr = BuildPartyAddress(cust);
                   if (!string.IsNullOrEmpty(addr))
                       col.Item().PaddingTop(2).Text(addr).FontColor(ColGray);

                   // Tax ID, fiscal code and email each get a line only when non-empty, so the box
                   // shrinks to the data present.
                   if (!string.IsNullOrEmpty(cust.VatId))
                       col.Item().Text("P.IVA: " + cust.VatId).FontColor(ColGray);

                   if (!string.IsNullOrEmpty(cust.FiscalCode))
                       col.Item().Text("C.F.: " + cust.FiscalCode).FontColor(ColGray);

                   if (!string.IsNullOrEmpty(cust.Email))
                       col.Item().PaddingTop(2).Text(cust.Email).FontColor(ColGray);
               });
        });
    }

    // -------------------------------------------------------------------------
    // Lines table
    // -------------------------------------------------------------------------

    private static void LinesSection(IContainer c, FatturaPdfContext ctx)
    {
        c.Column(col =>
        {
            col.Item().Background(ColPrimary).Padding(5).PaddingLeft(8)
               .Text("VOCI DI FATTURA").Bold().FontSize(8.5f).FontColor(ColWhite);

            col.Item().Table(table =>
            {
                // The six constant columns take 22+38+32+62+46+65 = 265 points, and Descrizione
                // takes the rest, about 493 − 265 = 228 points. Widening a constant column narrows
                // the description.
                table.ColumnsDefinition(cols =>
                {
                    cols.ConstantColumn(22);   // #
                    cols.RelativeColumn(5);    // Descrizione
                    cols.ConstantColumn(38);   // Qtà
                    cols.ConstantColumn(32);   // UM
                    cols.ConstantColumn(62);   // Prezzo unit.
                    cols.ConstantColumn(46);   // Aliquota IVA
                    cols.ConstantColumn(65);   // Importo
                });

                // QuestPDF repeats a table header on every page the table spans, so long line
                // lists keep their column labels.
                table.Header(h =>
                {
                    // A local function passed to Element, so all seven header cells share one
                    // style.
                    IContainer Cell(IContainer box) =>
                        box.Background(ColHeaderBg)
                           .BorderBottom(1.5f).BorderColor(ColBorder)
                           .Padding(4)
                           .PaddingLeft(5);

                    h.Cell().Element(Cell).Text("#").Bold().FontSize(8).FontColor(ColPrimary);
                    h.Cell().Element(Cell).Text("Descrizione").Bold().FontSize(8).FontColor(ColPrimary);
                    h.Cell().Element(Cell).AlignRight().Text("Qtà").Bold().FontSize(8).FontColor(ColPrimary);
                    h.Cell().Element(Cell).Text("UM").Bold().FontSize(8).FontColor(ColPrimary);
                    h.Cell().Element(Cell).AlignRight().Text("Prezzo unit.").Bold().FontSize(8).FontColor(ColPrimary);
                    h.Cell().Element(Cell).AlignRight().Text("IVA").Bold().FontSize(8).FontColor(ColPrimary);
                    h.Cell().Element(Cell).AlignRight().Text("Importo").Bold().FontSize(8).FontColor(ColPrimary);
                });

                // Drives striping: row 0 is white, row 1 tinted, row 2 white again, and so on.
                int rowIndex = 0;
                foreach (var line in ctx.Invoice.Lines)
                {
                    bool isEven = rowIndex % 2 == 0;
                    var bg = isEven ? ColWhite : ColRowAlt;

                    // Redefined on each iteration so that it captures this row's background
                    // colour.
                    IContainer Cell(IContainer box) =>
                        box.Background(bg)
                           .BorderBottom(0.5f).BorderColor(ColBorder)
                           .Padding(4)
                           .PaddingLeft(5);

                    // Cells fill the table left to right, seven per row. A column added to
                    // ColumnsDefinition needs a matching cell at the same position here and in the
                    // header, or every later cell shifts.
                    table.Cell().Element(Cell).Text(line.LineNumber.ToString());
                    table.Cell().Element(Cell).Text(line.Description);
                    // G29 drops trailing zeros: 2.500 becomes "2,5" and 3.00 becomes "3" in it-IT.
                    table.Cell().Element(Cell).AlignRight().Text(line.Quantity.ToString("G29", It));
                    // A null unit of measure still produces an empty cell, so the seven-cell grid
                    // stays aligned.
                    table.Cell().Element(Cell).Text(line.UnitOfMeasure ?? string.Empty);
                    // Unit price and line total are printed in N2 with no currency code; the
                    // currency is shown once in the document box.
                    table.Cell().Element(Cell).AlignRight().Text(FormatDecimal(line.UnitPrice.Amount));
                    table.Cell().Element(Cell).AlignRight().Text(FormatVatRate(line));
                    table.Cell().Element(Cell).AlignRight().Text(FormatDecimal(line.LineTotal.Amount));

                    rowIndex++;
                }
            });
        });
    }

    // -------------------------------------------------------------------------
    // VAT summary
    // -------------------------------------------------------------------------

    private static void VatSummarySection(IContainer c, FatturaPdfContext ctx)
    {
        c.Column(col =>
        {
            col.Item().Background(ColSecondary).Padding(4).PaddingLeft(8)
               .Text("RIEPILOGO IVA").Bold().FontSize(8.5f).FontColor(ColWhite);

            col.Item().Table(table =>
            {
                table.ColumnsDefinition(cols =>
                {
                    // A 2:3:3 split of about 493 points gives roughly 123, 185 and 185 points.
                    cols.RelativeColumn(2);
                    cols.RelativeColumn(3);
                    cols.RelativeColumn(3);
                });

                table.Header(h =>
                {
                    IContainer Cell(IContainer box) =>
                        box.Background(ColHeaderBg)
                           .BorderBottom(1f).BorderColor(ColBorder)
                           .Padding(4).PaddingLeft(5);

                    h.Cell().Element(Cell).Text("Aliquota").Bold().FontSize(8).FontColor(ColSecondary);
                    h.Cell().Element(Cell).AlignRight().Text("Imponibile").Bold().FontSize(8).FontColor(ColSecondary);
                    h.Cell().Element(Cell).AlignRight().Text("IVA").Bold().FontSize(8).FontColor(ColSecondary);
                });

                int rowIndex = 0;
                foreach (var s in ctx.Invoice.VatSummaries)
                {
                    bool isEven = rowIndex % 2 == 0;
                    var bg = isEven ? ColWhite : ColRowAlt;

                    IContainer Cell(IContainer box) =>
                        box.Background(bg)
                           .BorderBottom(0.5f).BorderColor(ColBorder)
                           .Padding(4).PaddingLeft(5);

                    // A rate of 22.00 renders as "22 %" and 10.5 as "10,5 %", matching
                    // FormatVatRate for the lines.
                    var rate = s.VatRate.ToString("G29", It) + " %";
                    table.Cell().Element(Cell).Text(rate);
                    table.Cell().Element(Cell).AlignRight().Text(FormatDecimal(s.TaxableAmount.Amount));
                    table.Cell().Element(Cell).AlignRight().Text(FormatDecimal(s.VatAmount.Amount));
                    rowIndex++;
                }
            });
        });
    }

    // -------------------------------------------------------------------------
    // Totals
    // -------------------------------------------------------------------------

    private static void TotalsBlock(IContainer c, FatturaPdfContext ctx)
    {
        var inv = ctx.Invoice;

        // A fixed 270-point box aligned right; each row is split into a flexible label part and a
        // 110-point amount part.
        c.AlignRight().Width(270)
         .Border(1.5f).BorderColor(ColPrimary)
         .Column(totalsCol =>
         {
             // A static local function, so it captures nothing and gets the column descriptor as a
             // parameter. A highlighted row inverts the colours to white on navy and uses a
             // slightly larger font.
             static void Row(
                 ColumnDescriptor col,
                 string label,
                 MoneyDto money,
                 bool highlight = false)
             {
                 col.Item()
                    .Background(highlight ? ColPrimary : ColWhite)
                    .BorderBottom(0.5f).BorderColor(ColBorder)
                    .PaddingVertical(5).PaddingHorizontal(12)
                    .Row(r =>
                    {
                        r.RelativeItem()
                         .Text(label)
                         .FontColor(highlight ? ColWhite : ColGray);

                        // The amount is followed by the money's own currency code, so 1220 with
                        // "EUR" reads "1.220,00 EUR".
                        r.ConstantItem(110)
                         .AlignRight()
                         .Text(FormatDecimal(money.Amount) + " " + money.Currency)
                         .Bold().FontSize(highlight ? 10f : 9f)
                         .FontColor(highlight ? ColWhite : "#1A1A2E");
                    });
             }

             // No arithmetic is done here: each row shows the value stored on the invoice, and
             // NetPayable is not computed from the rows above it.
             Row(totalsCol, "Imponibile",    inv.TaxableAmount);
             Row(totalsCol, "IVA totale",    inv.TotalVat);
             Row(totalsCol, "Totale lordo",  inv.GrossTotal);

             // Stamp and withholding rows appear only when present, so the box has four to six
             // rows, always ending with the highlighted net amount.
             if (inv.Stamp is not null)
                 Row(totalsCol, "Marca da bollo", inv.Stamp);

             if (inv.WithholdingTax is not null)
                 Row(totalsCol, "Ritenuta d'acconto", inv.WithholdingTax.Amount);

             Row(totalsCol, "NETTO A PAGARE", inv.NetPayable, highlight: true);
         });
    }

    // -------------------------------------------------------------------------
    // Payments
    // -------------------------------------------------------------------------

    private static void PaymentsSection(IContainer c, FatturaPdfContext ctx)
    {
        c.Column(col =>
        {
            col.Item().Background(ColSecondary).Padding(4).PaddingLeft(8)
               .Text("CONDIZIONI DI PAGAMENTO").Bold().FontSize(8.5f).FontColor(ColWhite);

            col.Item().Table(table =>
            {
                table.ColumnsDefinition(cols =>
                {
                    // The five weights add up to 11, so the IBAN column gets 3.5/11 of the width,
                    // about 157 of 493 points.
                    cols.RelativeColumn(2.5f);
                    cols.RelativeColumn(1.5f);
                    cols.RelativeColumn(2f);
                    cols.RelativeColumn(3.5f);
                    cols.RelativeColumn(1.5f);
                });

                table.Header(h =>
                {
                    IContainer Cell(IContainer box) =>
                        box.Background(ColHeaderBg)
                           .BorderBottom(1f).BorderColor(ColBorder)
                           .Padding(4).PaddingLeft(5);

                    h.Cell().Element(Cell).Text("Modalità").Bold().FontSize(8).FontColor(ColSecondary);
                    h.Cell().Element(Cell).Text("Scadenza").Bold().FontSize(8).FontColor(ColSecondary);
                    h.Cell().Element(Cell).Text("Importo").Bold().FontSize(8).FontColor(ColSecondary);
                    h.Cell().Element(Cell).Text("IBAN / Banca").Bold().FontSize(8).FontColor(ColSecondary);
                    h.Cell().Element(Cell).Text("Pagato il").Bold().FontSize(8).FontColor(ColSecondary);
                });

                int rowIndex = 0;
                foreach (var p in ctx.Invoice.Payments)
                {
                    bool isEven = rowIndex % 2 == 0;
                    var bg = isEven ? ColWhite : ColRowAlt;

                    IContainer Cell(IContainer box) =>
                        box.Background(bg)
                           .BorderBottom(0.5f).BorderColor(ColBorder)
                           .Padding(4).PaddingLeft(5);

                    table.Cell().Element(Cell).Text(MapPaymentMethod(p.Method));
                    // A missing due or paid date shows a dash rather than an empty cell.
                    table.Cell().Element(Cell).Text(p.DueDate?.ToString("dd/MM/yyyy") ?? "—");
                    table.Cell().Element(Cell).AlignRight().Text(
                        FormatDecimal(p.Amount.Amount) + " " + p.Amount.Currency);
                    // An IBAN that is null, empty or whitespace counts as absent, and then the
                    // bank name is used. A dash appears only when the bank name is null too; an
                    // empty bank name gives an empty cell.
                    var ibanText = !string.IsNullOrWhiteSpace(p.Iban) ? p.Iban : (p.BankName ?? "—");
                    // 7.5 points so that a full IBAN fits the column more easily.
                    table.Cell().Element(Cell).Text(ibanText).FontSize(7.5f);
                    table.Cell().Element(Cell).Text(p.PaidDate?.ToString("dd/MM/yyyy") ?? "—");
                    rowIndex++;
                }
            });
        });
    }

    // -------------------------------------------------------------------------
    // Withholding tax block
    // -------------------------------------------------------------------------

    private static void WithholdingRow(IContainer c, FatturaPdfContext ctx)
    {
        // The null-forgiving operator relies on ComposeContent calling this only after checking
        // that WithholdingTax is not null.
        var wt = ctx.Invoice.WithholdingTax!;
        c.Background(ColHeaderBg)
         .Border(1).BorderColor(ColBorder)
         .Padding(8)
         .Row(r =>
        {
            r.RelativeItem().Column(col =>
            {
                col.Item().Text("RITENUTA D'ACCONTO").Bold().FontSize(8).FontColor(ColGray);
                // Type is printed with its default ToString, and a missing payment reason becomes
                // a dash.
                col.Item().Text($"Tipo: {wt.Type}  |  Causale: {wt.PaymentReason ?? "—"}  |  Aliquota: {wt.Rate:G}%");
            });
            // AutoItem takes the width of its content, here the taxable and withheld amounts, and
            // the left column takes the rest.
            r.AutoItem().AlignRight().Column(col =>
            {
                col.Item().Text(
                    "Imponibile: " + FormatDecimal(wt.TaxableAmount.Amount) + " " + wt.TaxableAmount.Currency);
                col.Item().Text(
                    "Ritenuta: " + FormatDecimal(wt.Amount.Amount) + " " + wt.Amount.Currency).Bold();
            });
        });
    }

    // -------------------------------------------------------------------------
    // Forfettario disclaimer
    // -------------------------------------------------------------------------

    private static void ForfettarioDisclaimer(IContainer c)
    {
        // Fixed text that uses no invoice data; ComposeContent decides whether it appears.
        c.Border(0.5f).BorderColor(ColBorder).Padding(8)
         .Text("Operazione effettuata in regime forfettario ai sensi " +
               "dell'articolo 1, commi da 54 a 89, della Legge n. 190/2014 " +
               "e successive modificazioni.")
            .Italic().FontSize(8).FontColor(ColGray);
    }

    // -------------------------------------------------------------------------
    // Formatting helpers
    // -------------------------------------------------------------------------

    private static string GetSupplierName(FatturaPdfContext ctx)
    {
        // Company settings take priority. When they exist, the invoice's supplier snapshot is
        // never used, even if both the company name and the person's names are missing, which
        // yields an empty string.
        var si = ctx.Company?.SupplierInfo;
        if (si is not null)
            return si.CompanyName
                ?? $"{si.FirstName} {si.LastName}".Trim();
        return ctx.Invoice.Supplier?.DisplayName ?? string.Empty;
    }

    /// <summary>
    /// Lazy iterator with two exclusive sources. Only the company-settings branch yields email and
    /// phone; the snapshot branch yields just the address, tax ID and fiscal code.
    /// </summary>
    private static IEnumerable<string> GetSupplierLines(FatturaPdfContext ctx)
    {
        var si = ctx.Company?.SupplierInfo;
        if (si is not null)
        {
            // addr1 is null when Street is null, and the whitespace check below drops it.
            var addr1 = si.StreetNumber is not null
                ? $"{si.Street} {si.StreetNumber}"
                : si.Street;
            // With postal code "00100", city "Roma" and province "RM" this gives "00100 Roma
            // (RM)". With postal code and city both missing it is a single space, which the
            // whitespace check skips.
            var addr2 = si.Province is not null
                ? $"{si.PostalCode} {si.City} ({si.Province})"
                : $"{si.PostalCode} {si.City}";

            if (!string.IsNullOrWhiteSpace(addr1)) yield return addr1;
            if (!string.IsNullOrWhiteSpace(addr2)) yield return addr2;
            if (!string.IsNullOrEmpty(si.VatId))      yield return "P.IVA: " + si.VatId;
            if (!string.IsNullOrEmpty(si.FiscalCode)) yield return "C.F.: " + si.FiscalCode;
            if (!string.IsNullOrEmpty(si.Email))      yield return si.Email;
            if (!string.IsNullOrEmpty(si.Phone))      yield return si.Phone;
        }
        else if (ctx.Invoice.Supplier is { } snap)
        {
            var addr = BuildPartyAddress(snap);
            if (!string.IsNullOrEmpty(addr)) yield return addr;
            if (!string.IsNullOrEmpty(snap.VatId))      yield return "P.IVA: " + snap.VatId;
            if (!string.IsNullOrEmpty(snap.FiscalCode)) yield return "C.F.: " + snap.FiscalCode;
        }
    }

    /// <summary>
    /// Joins the street line and the city line with a comma for one-line display in either party
    /// block.
    /// </summary>
    private static string BuildPartyAddress(PartySnapshotDto p)
    {
        var street = string.IsNullOrEmpty(p.StreetNumber)
            ? p.Street
            : $"{p.Street} {p.StreetNumber}";
        var city = p.Province is not null
            ? $"{p.PostalCode} {p.City} ({p.Province})"
            : $"{p.PostalCode} {p.City}";
        // Trimming spaces and commas from both ends removes the separator when a part is missing.
        // A missing street turns ", 00100 Roma" into "00100 Roma", and all parts missing turn ",
        // " into an empty string.
        return $"{street}, {city}".Trim(' ', ',');
    }

    private static string? ResolveLogoPath(string? uri)
    {
        if (uri is null) return null;
        if (File.Exists(uri)) return uri;
        if (Uri.TryCreate(uri, UriKind.Absolute, out var parsed)
            && parsed.IsFile && File.Exists(parsed.LocalPath))
            return parsed.LocalPath;
        return null;
    }

    /// <summary>
    /// N2 rounds to two decimals and adds group separators: 1234.567 becomes "1.234,57".
    /// </summary>
    private static string FormatDecimal(decimal value)
        => value.ToString("N2", It);

    private static string FormatVatRate(InvoiceLineDto line)
    {
        return line.VatRate.ToString("G29", It) + " %";
    }

    /// <summary>
    /// Enum values without a mapping fall back to their member name, so a new invoice type still
    /// renders, just without an Italian label.
    /// </summary>
    private static string MapInvoiceType(InvoiceType type) => type switch
    {
        InvoiceType.Invoice                        => "Fattura",
        InvoiceType.CreditNote                     => "Nota di credito",
        InvoiceType.DebitNote                      => "Nota di debito",
        InvoiceType.Fee                            => "Parcella",
        InvoiceType.SimplifiedInvoice              => "Fattura semplificata",
        InvoiceType.SelfBilledReverseCharge        => "Integrazione reverse charge",
        InvoiceType.SelfBilledForeignService       => "Autofattura servizi esteri",
        InvoiceType.SelfBilledIntraCommunity       => "Integrazione intracomunitaria",
        InvoiceType.SelfBilledDomesticGoods        => "Autofattura beni art.17",
        InvoiceType.SelfBilledRegularization       => "Autofattura regolarizzazione",
        InvoiceType.DeferredInvoice                => "Fattura differita",
        InvoiceType.DeferredInvoiceB               => "Fattura differita art.21 lett.b",
        _                                          => type.ToString()
    };

    /// <summary>
    /// The three SEPA variants share one label. Unmapped methods fall back to the enum member name,
    /// as in MapInvoiceType.
    /// </summary>
    private static string MapPaymentMethod(PaymentMethod code) => code switch
    {
        PaymentMethod.Cash                   => "Contanti",
        PaymentMethod.Cheque                 => "Assegno",
        PaymentMethod.BankCheque             => "Assegno circolare",
        PaymentMethod.BankTransfer           => "Bonifico bancario",
        PaymentMethod.PaymentCard            => "Carta di pagamento",
        PaymentMethod.Riba                   => "Riba",
        PaymentMethod.DirectDebit            => "Domiciliazione bancaria",
        PaymentMethod.SepaDirectDebitCore    => "SEPA direct debit",
        PaymentMethod.SepaDirectDebitB2B     => "SEPA direct debit",
        PaymentMethod.SepaDirectDebit        => "SEPA direct debit",
        PaymentMethod.PagoPA                 => "PagoPA",
        _                                    => code.ToString()
    };
}
