/*
 * Renders a patient's clinical file as an A4 PDF with QuestPDF and returns the bytes. Render sets
 * up one page template with a repeating header, footer and watermark layer, and RenderContent
 * fills the body. RenderContent walks the component codes that ProfessionComposition.For gives for
 * the file's profile, turns each present component into label/value rows through ExtractFields and
 * the per-component Fields helpers, and draws each non-empty list as a titled table. The body
 * chart is left out of that loop and drawn last: one page per drawing, composed with SkiaSharp
 * from an optional background and strokes decoded from Base64 JSON, then a list of marked regions.
 * Apart from Render, every method is static, and the only shared state is the culture and color
 * constants.
 */
using static System.Text.Encoding;
using Microsoft.Extensions.Logging;
using Lorrenix.Application.PatientFiles.Composition;
using Lorrenix.Application.PatientFiles.DTOs;
using Lorrenix.Application.PatientFiles.Pdf;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.PatientFiles.Components;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using SkiaSharp;
using System.Globalization;
using System.IO;
using System.Text.Json.Serialization;

namespace Lorrenix.Infrastructure.Invoice.Xml.Templates.PatientRecord;

/// <summary>
/// Has no instance fields, so one instance can render any number of files, and each Render call
/// builds a new document.
/// </summary>
internal sealed class PatientRecordPdfTemplate
{
    /// <summary>
    /// Italian culture passed explicitly to the date and number formatting in the Fields helpers;
    /// dates formatted inside interpolated strings (header, exams, surgeries, traumas, chronic
    /// conditions) use the current thread culture instead, including for the '/' separator.
    /// </summary>
    private static readonly CultureInfo It = new CultureInfo("it-IT");
    /// <summary>
    /// Hex colors shared by the header rule, section title bars, striped rows and cell borders;
    /// ColCritical replaces ColPrimary on the title bar of sections that IsCritical flags.
    /// </summary>
    private const string ColPrimary = "#1B3A6B";
    private const string ColSecondary = "#4A7AB5";
    private const string ColGray = "#6B7280";
    /// <summary>
    /// Used for every other table row and also as the background of the label bars on the body
    /// chart pages.
    /// </summary>
    private const string ColRowAlt = "#F7F8FA";
    private const string ColWhite = "#FFFFFF";
    private const string ColBorder = "#DDE3EC";
    private const string ColCritical = "#991B1B";
    private const string ColText = "#1A1A2E";

    /// <summary>
    /// Returns the finished PDF as bytes. Only one page descriptor is declared: QuestPDF flows the
    /// content over as many physical pages as needed and repeats the header, footer and foreground
    /// on each one. bodyChartViews supplies the labels and background images for drawings, matched
    /// by Visuale and ViewKey in RenderBodyChartPages.
    /// </summary>
    public byte[] Render(PatientFileDto dto, string patientDisplayName, IReadOnlyList<BodyChartViewExportData> bodyChartViews)
    {
        return Document.Create(doc =>
        {
            doc.Page(page =>
            {
                page.Size(PageSizes.A4);
                // Margins are asymmetric: 1.8 cm on each side, 1.5 cm at the top and 2 cm at the
                // bottom, where the footer sits.
                page.MarginHorizontal(1.8f, Unit.Centimetre);
                page.MarginTop(1.5f, Unit.Centimetre);
                page.MarginBottom(2f, Unit.Centimetre);
                // Default style for all text in the page; calls such as FontSize or FontColor on a
                // span override only that property.
                page.DefaultTextStyle(ts => ts.FontFamily("Arial").FontSize(9f).FontColor(ColText));

                // patientDisplayName comes from the caller and is printed as given, not taken from
                // the DTO.
                page.Header().Element(c => RenderHeader(c, dto, patientDisplayName));
                // The 14 pt top padding keeps the first section clear of the header's 2 pt bottom
                // border.
                page.Content().PaddingTop(14f).Element(c => RenderContent(c, dto, patientDisplayName, bodyChartViews));
                page.Footer().AlignCenter().Text(t =>
                {
                    // All four spans share 7.5 pt gray so the footer reads as one line, for
                    // example "… Pagina 2 di 5".
                    t.Span("DATI SANITARI – Art. 9 GDPR – Pagina ").FontSize(7.5f).FontColor(ColGray);
                    // QuestPDF fills in the page number and total page count during layout, so the
                    // totals stay correct however many pages the body chart adds.
                    t.CurrentPageNumber().FontSize(7.5f).FontColor(ColGray);
                    t.Span(" di ").FontSize(7.5f).FontColor(ColGray);
                    t.TotalPages().FontSize(7.5f).FontColor(ColGray);
                });

                // Watermark
                page.Foreground().Element(DrawWatermark);
            });
        }).GeneratePdf();
    }

    /// <summary>
    /// Draws the watermark PNG in the page's foreground layer, over the content, scaled to the
    /// available width; the image is drawn with low alpha so the content stays readable.
    /// </summary>
    private static void DrawWatermark(IContainer c)
    {
        c.Image(RenderWatermarkPng()).FitWidth();
    }

    /// <summary>
    /// Draws the diagonal watermark text on a transparent bitmap the size of an A4 page and returns
    /// it encoded as PNG.
    /// </summary>
    private static byte[] RenderWatermarkPng()
    {
        using var bitmap = new SKBitmap(new SKImageInfo(1240, 1754, SKColorType.Rgba8888, SKAlphaType.Premul)); // A4 at 150 DPI
        using var canvas = new SKCanvas(bitmap);
        // Clearing to transparent means only the text pixels cover the page content when the image
        // is placed in the foreground.
        canvas.Clear(SKColors.Transparent);

        // Alpha 46 out of 255 is about 18% opacity. Center alignment makes the x passed to
        // DrawText the horizontal middle of the text.
        using var paint = new SKPaint
        {
            Color = new SKColor(168, 136, 136, 46),
            IsAntialias = true,
            TextSize = 200,
            FakeBoldText = true,
            TextAlign = SKTextAlign.Center
        };

        // Half of 1240 and 1754, so the text is centered on the bitmap.
        float centerX = 620;
        float centerY = 877;

        // Save and Restore limit the rotation to this one DrawText call.
        canvas.Save();
        // Negative degrees in Skia's y-down space turn counter-clockwise, so the text runs from
        // bottom-left to top-right about the center.
        canvas.RotateDegrees(-45, centerX, centerY);
        // DrawText places the baseline at y; moving it down by a third of the text size (200 / 3 ≈
        // 66.7 px) puts the capital letters roughly in the middle of the rotation point.
        canvas.DrawText("CONFIDENZIALE", centerX, centerY + (paint.TextSize / 3.0f), paint);
        canvas.Restore();

        // PNG keeps the alpha channel, which the transparent background depends on.
        using var data = bitmap.Encode(SKEncodedImageFormat.Png, 100);
        return data.ToArray();
    }

    /// <summary>
    /// Builds the page header: a small caption, the patient name on the left and four metadata
    /// lines on the right, above a 2 pt primary-colored rule.
    /// </summary>
    private static void RenderHeader(IContainer c, PatientFileDto dto, string patientDisplayName)
    {
        c.BorderBottom(2f).BorderColor(ColPrimary).PaddingBottom(10f).Column(col =>
        {
            col.Item().Text("CARTELLA CLINICA PAZIENTE").FontSize(8f).Bold().FontColor(ColSecondary).LetterSpacing(0.05f);
            col.Item().PaddingTop(4f).Row(row =>
            {
                // RelativeItem takes whatever width the AutoItem column on the right does not
                // need, so long names wrap instead of pushing the metadata off the page.
                row.RelativeItem().Text(patientDisplayName).FontSize(16f).Bold().FontColor(ColPrimary);
                row.AutoItem().AlignRight().Column(info =>
                {
                    // Profile and Status are printed with their default string conversion, without
                    // translation.
                    info.Item().Text($"Profilo: {dto.Profile}").FontSize(8f).FontColor(ColGray);
                    info.Item().Text($"Stato: {dto.Status}").FontSize(8f).FontColor(ColGray);
                    // These formats go through the current thread culture, not It, because they
                    // are interpolated.
                    info.Item().Text($"Apertura: {dto.OpenedAt:dd/MM/yyyy}").FontSize(8f).FontColor(ColGray);
                    info.Item().Text($"Aggiornamento: {dto.LastUpdatedAt:dd/MM/yyyy HH:mm}").FontSize(8f).FontColor(ColGray);
                });
            });
        });
    }

    /// <summary>
    /// Lays out the body as a single column: one section per component that has data, in the order
    /// the profile's composition gives, then the body chart pages if there is drawing or mark data.
    /// </summary>
    private static void RenderContent(IContainer c, PatientFileDto dto, string patientDisplayName, IReadOnlyList<BodyChartViewExportData> bodyChartViews)
    {
        var profile = dto.Profile;
        // The composition decides both which components can appear for this profile and their
        // order in the PDF; data for a component not listed here is never printed.
        var codes   = ProfessionComposition.For(profile);
        var comps   = dto.Components;

        c.Column(col =>
        {
            // Tracks whether any section was drawn, both to add spacing only between sections and
            // to choose the empty-file placeholder.
            bool anySectionRendered = false;
            foreach (var code in codes)
            {
                // Salta BodyChart, verrà renderizzato alla fine su pagine dedicate
                if (comps.GetByCode(code) is null || code == AnamnesisComponentCode.BodyChart)
                {
                    // A code whose component GetByCode does not find is skipped, as is the body
                    // chart, which is drawn on its own pages after the loop.
                    continue;
                }

                // A component can be present but give no rows: every helper's optional values may
                // be null, and ExtractFields drops blank values. Such a component gets no section
                // at all, not even a title.
                var fields = ExtractFields(code, comps);
                if (fields.Count > 0)
                {
                    if (anySectionRendered)
                    {
                        // An empty item with 10 pt top padding acts as a spacer; it is added
                        // before every section except the first, so the column never starts with a
                        // gap.
                        col.Item().PaddingTop(10);
                    }

                    anySectionRendered = true;
                    // The lambda captures code and fields from this iteration, and the section's
                    // title and critical coloring come from the same code.
                    col.Item().Element(ct => RenderSection(ct, SectionTitle(code), fields, IsCritical(code)));
                }
            }

            if (!anySectionRendered)
            {
                // Shown only when no table section was drawn; the body chart pages can still
                // follow, so a PDF can contain this line and body chart pages together.
                col.Item().AlignCenter().Text("Nessun componente compilato.").Italic().FontColor(ColGray);
            }

            // Body Chart (su pagine dedicate)
            var bodyChart = comps.BodyChart;
            // Drawings may be null and counts as empty; Marks is read without a null check. A body
            // chart with neither drawings nor marks adds nothing.
            if (bodyChart is not null && ((bodyChart.Drawings?.Count ?? 0) > 0 || bodyChart.Marks.Count > 0))
            {
                RenderBodyChartPages(col, bodyChart, bodyChartViews);
            }
        });
    }


    /// <summary>
    /// Draws a colored title bar and a two-column table with a fixed 155 pt label column; the value
    /// column takes the rest of the width. Blank values are skipped here as well.
    /// </summary>
    private static void RenderSection(IContainer c, string title, IReadOnlyList<(string Label, string Value)> fields, bool critical)
    {
        c.Column(col =>
        {
            // Critical sections (allergies, red flags, clinical risk) get a dark red title bar
            // instead of the primary blue.
            var headerColor = critical ? ColCritical : ColPrimary;
            col.Item().Background(headerColor).Padding(5f).PaddingLeft(8f)
               .Text(title).FontSize(8.5f).Bold().FontColor(ColWhite);

            col.Item().Table(table =>
            {
                table.ColumnsDefinition(cols =>
                {
                    cols.ConstantColumn(155f);
                    cols.RelativeColumn();
                });

                // Starts true so the first visible row is white; alt flips only when a row is
                // actually drawn, so skipped blank values do not break the white/gray alternation.
                bool alt = true;
                foreach (var (label, value) in fields)
                {
                    // ExtractFields already removes blank values; this check keeps the row
                    // striping correct for any list passed in.
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        continue;
                    }

                    var bg = alt ? ColWhite : ColRowAlt;
                    alt = !alt;

                    // Each field adds two cells, label then value, which fill exactly one row of
                    // the two-column table.
                    table.Cell().Background(bg).BorderBottom(0.5f).BorderColor(ColBorder)
                         .Padding(4f).PaddingLeft(8f).Text(label).FontColor(ColGray).FontSize(8f);
                    table.Cell().Background(bg).BorderBottom(0.5f).BorderColor(ColBorder)
                         .Padding(4f).Text(value).FontSize(8f);
                }
            });
        });
    }

    // ---------------------------------------------------------
    //  BODY CHART
    // ---------------------------------------------------------
    private static void RenderBodyChartPages(ColumnDescriptor col, BodyChart bodyChart, IReadOnlyList<BodyChartViewExportData> viewExportData)
    {
        // Drawings may be null; treating it as empty lets the marks page still render.
        var drawings = bodyChart.Drawings ?? Array.Empty<BodyChartDrawing>();

        // Una pagina per ogni disegno
        foreach (var drawing in drawings)
        {
            // The page break comes before each drawing, so the first drawing also starts on a
            // fresh page instead of following the last section.
            col.Item().PageBreak();

            // Picks the first export entry with the same Visuale and ViewKey; with no match
            // viewData is null, giving the fallback label and a plain white background.
            var viewData = viewExportData.FirstOrDefault(v =>
                v.Visuale == drawing.Visuale &&
                v.ViewKey == drawing.ViewKey);

            // Fallback label joins the two keys with an en dash, for example "A – B" for Visuale A
            // and ViewKey B.
            var label = viewData?.Label ?? $"{drawing.Visuale} – {drawing.ViewKey}";

            // Rasterizza il disegno + sfondo
            var pngBytes = RenderBodyChartDrawingToPng(viewData, drawing);

            col.Item().Column(viewCol =>
            {
                viewCol.Item().Background(ColPrimary).Padding(5f).PaddingLeft(8f)
                   .Text("Body Chart").FontSize(8.5f).Bold().FontColor(ColWhite);
                viewCol.Item().Background(ColRowAlt).Padding(4).PaddingLeft(8f)
                   .Text(label).Bold().FontSize(8f).FontColor(ColGray);
                // The 600×800 bitmap is scaled to 400 pt wide, so at its 3:4 ratio it is about 533
                // pt tall and fits one page with its two label bars.
                viewCol.Item().AlignCenter().PaddingTop(4f).Width(400).Image(pngBytes).FitWidth();
            });
        }

        // Regioni sintomatiche su pagina propria
        if (bodyChart.Marks.Count > 0)
        {
            // The marks get their own page only after drawing pages; with no drawings the list
            // follows the sections directly on the current page.
            if (drawings.Count > 0)
            {
                col.Item().PageBreak();
            }

            col.Item().Column(marksCol =>
            {
                marksCol.Item().Background(ColPrimary).Padding(5f).PaddingLeft(8f)
                   .Text("Body Chart").FontSize(8.5f).Bold().FontColor(ColWhite);
                marksCol.Item().PaddingTop(8f).Column(innerCol =>
                {
                    innerCol.Item().Background(ColRowAlt).Padding(4).PaddingLeft(8f)
                       .Text("Zone sintomatiche").FontColor(ColGray).FontSize(8f);
                    bool alt = true;
                    // Select pairs each mark with a 1-based number, so the first mark prints as
                    // "Zona 1".
                    foreach (var (m, i) in bodyChart.Marks.Select((x, i) => (x, i + 1)))
                    {
                        var bg = alt ? ColWhite : ColRowAlt;
                        alt = !alt;
                        // For region R with intensity 3 and notes "n", the line becomes "R (int.
                        // 3) – n" and is printed as "Zona 1: R (int. 3) – n"; without intensity or
                        // notes only the region code remains.
                        var line = m.Intensity is not null
                            ? $"{m.RegionCode} (int. {m.Intensity})"
                            : m.RegionCode;
                        if (m.Notes is not null)
                        {
                            line += $" – {m.Notes}";
                        }

                        innerCol.Item()
                            .Background(bg)
                            .BorderBottom(0.5f).BorderColor(ColBorder)
                            .Padding(4).PaddingLeft(8f)
                            .Text($"Zona {i}: {line}").FontSize(8.5f);
                    }
                });
            });
        }
    }

    /// <summary>
    /// Composes one drawing into a 600×800 PNG: a white base, the background image fitted and
    /// centered if viewData has decodable bytes, then all strokes drawn on a separate transparent
    /// layer and laid over the base. Any failure to decode the stroke data leaves just the
    /// background.
    /// </summary>
    private static byte[] RenderBodyChartDrawingToPng(BodyChartViewExportData? viewData, BodyChartDrawing drawing)
    {
        using var bitmap = new SKBitmap(600, 800, false);
        using var canvas = new SKCanvas(bitmap);
        // White, not transparent, so the image placed in the PDF has an opaque page behind both
        // the background and the strokes.
        canvas.Clear(SKColors.White);

        // Base Image
        if (viewData?.BackgroundBytes is { } bgBytes)
        {
            // Decode gives null for bytes it cannot read; in that case the background step is
            // skipped and the canvas stays white.
            using var image = SKBitmap.Decode(bgBytes);
            if (image is not null)
            {
                float w = image.Width, h = image.Height;
                // Fits the image inside the canvas while keeping its aspect ratio: a 1200×800
                // image gives scale = min(0.5, 1.0) = 0.5, drawn at 600×400 with ox = 0 and oy =
                // 200, so it is centered vertically.
                float scale = Math.Min(600f / w, 800f / h);
                float dw = w * scale, dh = h * scale;
                float ox = (600f - dw) / 2f, oy = (800f - dh) / 2f;
                canvas.DrawBitmap(image, new SKRect(ox, oy, ox + dw, oy + dh));
            }
        }

        // Strokes
        List<PdfStrokeDto>? strokes = null;
        // Any failure in Base64 decoding or JSON parsing is caught and ignored, leaving strokes
        // null so the drawing shows only its background.
        try
        {
            var jsonBytes = System.Convert.FromBase64String(drawing.DataBase64);
            // UTF8 comes from the static import of System.Text.Encoding. Property names are
            // matched through the JsonPropertyName attributes on PdfStrokeDto and PdfPointDto.
            strokes = System.Text.Json.JsonSerializer.Deserialize<List<PdfStrokeDto>>(UTF8.GetString(jsonBytes));
        }
        catch { }

        if (strokes is not null && strokes.Count > 0)
        {
            // Strokes go on their own transparent layer so eraser strokes, which clear pixels,
            // remove only earlier strokes and never the background image below.
            using var strokeBitmap = new SKBitmap(600, 800, false);
            using var strokeCanvas = new SKCanvas(strokeBitmap);
            strokeCanvas.Clear(SKColors.Transparent);

            foreach (var stroke in strokes)
            {
                // Each stroke takes exactly one branch, tried in this order: text (needs text plus
                // both coordinates), then symbol (needs a key and at least one point), then a free
                // line (needs two or more points). Strokes that fit none are drawn as nothing.
                if (stroke.Text != null && stroke.TextX.HasValue && stroke.TextY.HasValue)
                {
                    // Testo
                    if (stroke.IsEraser)
                    {
                        // An eraser stroke that carries text is dropped instead of being drawn as
                        // text.
                        continue; // Testo non supporta gomma
                    }

                    using var tp = new SKPaint { Color = ParseSkColor(stroke.Color), IsAntialias = true };
                    // The font size is 2.5 times the stroke size, so the default size 4 gives 10
                    // px text; the typeface is SKFont's default.
                    using var sf = new SKFont { Size = (float)(stroke.Size * 2.5) };
                    // The coordinates are used as the start of the text on its baseline, in the
                    // 600×800 pixel space with no scaling.
                    strokeCanvas.DrawText(stroke.Text, (float)stroke.TextX.Value, (float)stroke.TextY.Value, sf, tp);
                }
                else if (stroke.SymbolKey != null && stroke.Points.Count > 0)
                {
                    // Simbolo
                    if (!stroke.IsEraser)
                    {
                        // Every symbol is drawn as a filled circle at its first point, whatever
                        // SymbolKey says; remaining points are ignored.
                        var pt  = stroke.Points[0];
                        using var sp = new SKPaint { Color = ParseSkColor(stroke.Color), IsAntialias = true };
                        // SymbolSize is treated as the diameter, so the default 24 gives a radius
                        // of 12 px.
                        strokeCanvas.DrawCircle((float)pt.X, (float)pt.Y, (float)(stroke.SymbolSize ?? 24) / 2f, sp);
                    }
                }
                else if (stroke.Points.Count >= 2)
                {
                    // Linea libera / gomma
                    using var paint = new SKPaint
                    {
                        Color       = stroke.IsEraser ? SKColors.Black : ParseSkColor(stroke.Color),
                        StrokeWidth = (float)stroke.Size,
                        Style       = SKPaintStyle.Stroke,
                        StrokeCap   = SKStrokeCap.Round,
                        StrokeJoin  = SKStrokeJoin.Round,
                        IsAntialias = true,
                        BlendMode   = stroke.IsEraser ? SKBlendMode.Clear : SKBlendMode.SrcOver
                    };
                    // Points are joined with straight segments, with round caps and joins to
                    // smooth the corners. Line width is Size in pixels.
                    using var path = new SKPath();
                    path.MoveTo((float)stroke.Points[0].X, (float)stroke.Points[0].Y);
                    foreach (var pt in stroke.Points.Skip(1))
                    {
                        path.LineTo((float)pt.X, (float)pt.Y);
                    }

                    // For erasers the Clear blend mode sets every pixel under the path to
                    // transparent on the stroke layer, so the black color has no visible effect.
                    strokeCanvas.DrawPath(path, paint);
                }
            }

            using var hp = new SKPaint { BlendMode = SKBlendMode.SrcOver };
            // SrcOver lets cleared (transparent) pixels in the stroke layer show the white base or
            // background beneath.
            canvas.DrawBitmap(strokeBitmap, SKPoint.Empty, hp);
        }

        using var data = bitmap.Encode(SKEncodedImageFormat.Png, 100);
        return data.ToArray();
    }

    private static SKColor ParseSkColor(string? color)
    {
        // Any color string TryParse rejects falls back to red, the same color as PdfStrokeDto's
        // default "#FF0000".
        return SKColor.TryParse(color, out var c) ? c : SKColors.Red;
    }

    // ---------------------------------------------------------
    //  EXTRACTOR
    // ---------------------------------------------------------
    private static IReadOnlyList<(string Label, string Value)> ExtractFields(AnamnesisComponentCode code, ClinicalComponents c)
    {
        // Maps each code to the helper for its component, reading the matching ClinicalComponents
        // property; codes not listed give an empty list and so no section. The helpers use their
        // argument without a null check, and RenderContent calls this only after GetByCode
        // returned a component for the code.
        IEnumerable<(string Label, string Value)> raw = code switch
        {
            AnamnesisComponentCode.ContattiEmergenza => FieldsContattiEmergenza(c.ContattiEmergenza),
            AnamnesisComponentCode.MedicoCurante => FieldsMedicoCurante(c.MedicoCurante),
            AnamnesisComponentCode.Consensi => FieldsConsensi(c.Consensi),
            AnamnesisComponentCode.MotivoConsulto => FieldsMotivoConsulto(c.MotivoConsulto),
            AnamnesisComponentCode.CaratteristicheDolore => FieldsCaratteristicheDolore(c.CaratteristicheDolore),
            AnamnesisComponentCode.BodyChart => FieldsBodyChart(c.BodyChart),
            AnamnesisComponentCode.SintomiAssociati => FieldsSintomiAssociati(c.SintomiAssociati),
            AnamnesisComponentCode.LimitazioniFunzionali => FieldsLimitazioniFunzionali(c.LimitazioniFunzionali),
            AnamnesisComponentCode.StileDiVita => FieldsStileDiVita(c.StileDiVita),
            AnamnesisComponentCode.AnamnesiGinecologica => FieldsAnamnesiGinecologica(c.AnamnesiGinecologica),
            AnamnesisComponentCode.AnamnesiLavorativa => FieldsAnamnesiLavorativa(c.AnamnesiLavorativa),
            AnamnesisComponentCode.AnamnesiPatologicaRemota => FieldsAnamnesiPatologicaRemota(c.AnamnesiPatologicaRemota),
            AnamnesisComponentCode.AnamnesiPatologicaRemotaMedica => FieldsAnamnesiPatologicaRemotaMedica(c.AnamnesiPatologicaRemotaMedica),
            AnamnesisComponentCode.AnamnesiPatologicaProssima => FieldsAnamnesiPatologicaProssima(c.AnamnesiPatologicaProssima),
            AnamnesisComponentCode.AnamnesiPatologicaProssimaMedica => FieldsAnamnesiPatologicaProssimaMedica(c.AnamnesiPatologicaProssimaMedica),
            AnamnesisComponentCode.AnamnesiFamiliare => FieldsAnamnesiFamiliare(c.AnamnesiFamiliare),
            AnamnesisComponentCode.AnamnesiFisiologicaMedica => FieldsAnamnesiFisiologicaMedica(c.AnamnesiFisiologicaMedica),
            AnamnesisComponentCode.AllergieIntolleranze => FieldsAllergieIntolleranze(c.AllergieIntolleranze),
            AnamnesisComponentCode.TerapiaFarmacologica => FieldsTerapiaFarmacologica(c.TerapiaFarmacologica),
            AnamnesisComponentCode.RevisioneSistemiOsteopatica => FieldsRevisioneSistemiOsteopatica(c.RevisioneSistemiOsteopatica),
            AnamnesisComponentCode.RevisioneSistemiMedica => FieldsRevisioneSistemiMedica(c.RevisioneSistemiMedica),
            AnamnesisComponentCode.ValutazioneBiomeccanica => FieldsValutazioneBiomeccanica(c.ValutazioneBiomeccanica),
            AnamnesisComponentCode.RedFlags => FieldsRedFlags(c.RedFlags),
            AnamnesisComponentCode.AnamnesiLocomotore => FieldsAnamnesiLocomotore(c.AnamnesiLocomotore),
            AnamnesisComponentCode.MotivoConsultazionePsicologica => FieldsMotivoConsultazionePsicologica(c.MotivoConsultazionePsicologica),
            AnamnesisComponentCode.StoriaProblemaPsicologico => FieldsStoriaProblemaPsicologico(c.StoriaProblemaPsicologico),
            AnamnesisComponentCode.StoriaPersonaleSviluppo => FieldsStoriaPersonaleSviluppo(c.StoriaPersonaleSviluppo),
            AnamnesisComponentCode.ProfiloPersonalita => FieldsProfiloPersonalita(c.ProfiloPersonalita),
            AnamnesisComponentCode.AnamnesiPsichiatrica => FieldsAnamnesiPsichiatrica(c.AnamnesiPsichiatrica),
            AnamnesisComponentCode.RischioClinico => FieldsRischioClinico(c.RischioClinico),
            _ => Array.Empty<(string, string)>()
        };
        // The helpers are iterators, so they run here, when ToList enumerates them. Values that
        // are null, empty or only whitespace are dropped; for example a contact without a phone
        // loses its "Telefono" row.
        return raw.Where(r => !string.IsNullOrWhiteSpace(r.Value)).ToList();
    }

    // --- HELPERS COMPONENT MATCHING ---
    private static IEnumerable<(string Label, string Value)> FieldsContattiEmergenza(ContattiEmergenza c)
    {
        // Contacts are numbered from 1. Name, relationship and phone are always yielded and depend
        // on ExtractFields to drop blanks, giving labels such as "Contatto 2 – Telefono"; the
        // notes row is added only when Notes is non-null.
        foreach (var (contact, i) in c.Contacts.Select((x, i) => (x, i + 1)))
        {
            yield return ($"Contatto {i} – Nome", contact.FullName);
            yield return ($"Contatto {i} – Relazione", contact.Relationship);
            yield return ($"Contatto {i} – Telefono", contact.Phone);
            if (contact.Notes is not null)
            {
                yield return ($"Contatto {i} – Note", contact.Notes);
            }
        }
    }

    /// <summary>
    /// FullName is always yielded; the other details appear only when non-null, in the fixed order
    /// phone, email, organization, notes.
    /// </summary>
    private static IEnumerable<(string, string)> FieldsMedicoCurante(MedicoCurante c)
    {
        yield return ("Nome", c.FullName);
        if (c.Phone is not null)
        {
            yield return ("Telefono", c.Phone);
        }

        if (c.Email is not null)
        {
            yield return ("Email", c.Email);
        }

        if (c.Organization is not null)
        {
            yield return ("Struttura", c.Organization);
        }

        if (c.Notes is not null)
        {
            yield return ("Note", c.Notes);
        }
    }

    private static IEnumerable<(string, string)> FieldsConsensi(Consensi c)
    {
        // Both consent flags always produce a Sì/No row, so this section always appears when the
        // component is present; each date is added right after its flag only when set.
        yield return ("Informativa GDPR fornita", c.GdprInformationProvided ? "Sì" : "No");
        if (c.GdprInformationProvidedAt.HasValue)
        {
            yield return ("Data informativa GDPR", c.GdprInformationProvidedAt.Value.ToString("dd/MM/yyyy", It));
        }

        yield return ("Consenso trattamento sanitario", c.HealthTreatmentConsent ? "Sì" : "No");
        if (c.HealthTreatmentConsentAt.HasValue)
        {
            yield return ("Data consenso trattamento", c.HealthTreatmentConsentAt.Value.ToString("dd/MM/yyyy", It));
        }

        if (c.Notes is not null)
        {
            yield return ("Note", c.Notes);
        }
    }

    /// <summary>
    /// Every row is optional; a component with all values null produces no section.
    /// </summary>
    private static IEnumerable<(string, string)> FieldsMotivoConsulto(MotivoConsulto c)
    {
        if (c.Description is not null)
        {
            yield return ("Descrizione", c.Description);
        }

        if (c.OnsetDate.HasValue)
        {
            yield return ("Data esordio", c.OnsetDate.Value.ToString("dd/MM/yyyy", It));
        }

        if (c.Onset.HasValue)
        {
            // Onset is printed with its default ToString, without translation.
            yield return ("Modalità", c.Onset.Value.ToString());
        }

        if (c.Duration is not null)
        {
            yield return ("Durata", c.Duration);
        }

        if (c.Keywords is not null)
        {
            yield return ("Parole chiave", c.Keywords);
        }
    }

    /// <summary>
    /// Each present value becomes its own row; quality and VAS intensity are printed with their
    /// default ToString.
    /// </summary>
    private static IEnumerable<(string, string)> FieldsCaratteristicheDolore(CaratteristicheDolore c)
    {
        if (c.Location is not null)
        {
            yield return ("Sede", c.Location);
        }

        if (c.Irradiation is not null)
        {
            yield return ("Irradiazione", c.Irradiation);
        }

        if (c.Quality.HasValue)
        {
            yield return ("Qualità", c.Quality.Value.ToString());
        }

        if (c.VasIntensity.HasValue)
        {
            yield return ("Intensità VAS", c.VasIntensity.Value.ToString());
        }

        if (c.AggravatingFactors is not null)
        {
            yield return ("Aggravanti", c.AggravatingFactors);
        }

        if (c.RelievingFactors is not null)
        {
            yield return ("Allevianti", c.RelievingFactors);
        }

        // The three pattern flags are merged into one comma-separated row, for example "rigidità
        // mattutina, dolore notturno"; with a pattern whose flags are all false no row is added.
        if (c.Pattern is not null)
        {
            var parts = new List<string>();
            if (c.Pattern.MorningStiffness)
            {
                parts.Add("rigidità mattutina");
            }

            if (c.Pattern.NightPain)
            {
                parts.Add("dolore notturno");
            }

            if (c.Pattern.WorseAtEnd)
            {
                parts.Add("peggiora a fine giornata");
            }

            if (parts.Count > 0)
            {
                yield return ("Pattern 24h", string.Join(", ", parts));
            }
        }
    }

    /// <summary>
    /// Produces nothing for a chart without marks; otherwise a count row and one "Zona n" row per
    /// mark, formatted the same way as on the marks page of RenderBodyChartPages.
    /// </summary>
    private static IEnumerable<(string, string)> FieldsBodyChart(BodyChart c)
    {
        if (c.Marks.Count == 0)
        {
            yield break;
        }
        yield return ("Regioni segnate", c.Marks.Count.ToString());
        foreach (var (m, i) in c.Marks.Select((x, i) => (x, i + 1)))
        {
            var line = m.Intensity is not null ? $"{m.RegionCode} (int. {m.Intensity})" : m.RegionCode;
            if (m.Notes is not null)
            {
                line += $" – {m.Notes}";
            }

            yield return ($"Zona {i}", line);
        }
    }
    /// <summary>
    /// The three boolean symptoms are combined into one "Sintomi presenti" row, which is left out
    /// when none is true.
    /// </summary>
    private static IEnumerable<(string, string)> FieldsSintomiAssociati(SintomiAssociati c)
    {
        var flags = new List<string>();
        if (c.Paresthesias)
        {
            flags.Add("parestesie");
        }

        if (c.Nausea)
        {
            flags.Add("nausea");
        }

        if (c.Vertigo)
        {
            flags.Add("vertigini");
        }

        if (flags.Count > 0)
        {
            yield return ("Sintomi presenti", string.Join(", ", flags));
        }

        if (c.OtherSymptoms is not null)
        {
            yield return ("Altri sintomi", c.OtherSymptoms);
        }

        if (c.ClinicalNotes is not null)
        {
            yield return ("Note cliniche", c.ClinicalNotes);
        }
    }

    private static IEnumerable<(string, string)> FieldsLimitazioniFunzionali(LimitazioniFunzionali c)
    {
        // Only activities with severity above 0 are listed, each shown out of 4; an activity with
        // code C and severity 2 appears as "C (2/4)".
        var adl = c.Adl.Where(a => a.Severity > 0).ToList();
        if (adl.Count > 0)
        {
            yield return ("ADL compromesse", string.Join(", ", adl.Select(a => $"{a.ActivityCode} ({a.Severity}/4)")));
        }

        if (c.WorkLimitations is not null)
        {
            yield return ("Limitazioni lavorative", c.WorkLimitations);
        }

        if (c.SportLimitations is not null)
        {
            yield return ("Limitazioni sportive", c.SportLimitations);
        }
    }

    /// <summary>
    /// Text fields are printed as stored; sleep hours use the current culture's number format.
    /// </summary>
    private static IEnumerable<(string, string)> FieldsStileDiVita(StileDiVita c)
    {
        if (c.Nutrition is not null)
        {
            yield return ("Alimentazione", c.Nutrition);
        }

        if (c.Hydration is not null)
        {
            yield return ("Idratazione", c.Hydration);
        }

        if (c.BowelHabits is not null)
        {
            yield return ("Alvo", c.BowelHabits);
        }

        if (c.Diuresis is not null)
        {
            yield return ("Diuresi", c.Diuresis);
        }

        if (c.SleepQuality is not null)
        {
            yield return ("Qualità sonno", c.SleepQuality);
        }

        if (c.SleepHours.HasValue)
        {
            yield return ("Ore di sonno", c.SleepHours.Value.ToString());
        }

        if (c.SleepPositions is not null)
        {
            yield return ("Posizione sonno", c.SleepPositions);
        }

        if (c.PhysicalActivity is not null)
        {
            yield return ("Attività fisica", c.PhysicalActivity);
        }

        // Smoking and alcohol are three-state: null gives no row, false gives "No", and true gives
        // "Sì" plus a details row when details exist. Details are ignored when the flag is not
        // true.
        if (c.Smoking == true)
        {
            yield return ("Fumo", "Sì");
            if (c.SmokingDetails is not null)
            {
                yield return ("Dettagli fumo", c.SmokingDetails);
            }
        }
        else if (c.Smoking == false)
        {
            yield return ("Fumo", "No");
        }

        if (c.Alcohol == true)
        {
            yield return ("Alcool", "Sì");
            if (c.AlcoholDetails is not null)
            {
                yield return ("Dettagli alcool", c.AlcoholDetails);
            }
        }
        else if (c.Alcohol == false)
        {
            yield return ("Alcool", "No");
        }
    }

    /// <summary>
    /// Counts of pregnancies and births are printed only when set, so a stored zero still gives a
    /// row.
    /// </summary>
    private static IEnumerable<(string, string)> FieldsAnamnesiGinecologica(AnamnesiGinecologica c)
    {
        if (c.CycleRegularity is not null)
        {
            yield return ("Regolarità ciclo", c.CycleRegularity);
        }

        if (c.Pregnancies.HasValue)
        {
            yield return ("Gravidanze", c.Pregnancies.Value.ToString());
        }

        if (c.Births.HasValue)
        {
            yield return ("Parti", c.Births.Value.ToString());
        }

        if (c.BirthsDetails is not null)
        {
            yield return ("Dettagli parti", c.BirthsDetails);
        }

        // Three-state like smoking: no row when null, and the menopause date is shown only when
        // Menopause is true.
        if (c.Menopause == true)
        {
            yield return ("Menopausa", "Sì");
            if (c.MenopauseDate.HasValue)
            {
                yield return ("Data menopausa", c.MenopauseDate.Value.ToString("dd/MM/yyyy", It));
            }
        }
        else if (c.Menopause == false)
        {
            yield return ("Menopausa", "No");
        }

        if (c.Notes is not null)
        {
            yield return ("Note", c.Notes);
        }
    }

    /// <summary>
    /// Each row is optional; the `is { Count: &gt; 0 }` checks treat a null list and an empty one
    /// the same way.
    /// </summary>
    private static IEnumerable<(string, string)> FieldsAnamnesiLavorativa(AnamnesiLavorativa c)
    {
        if (c.CurrentOccupation is not null)
        {
            yield return ("Professione attuale", c.CurrentOccupation);
        }

        if (c.PreviousOccupations is not null)
        {
            yield return ("Professioni precedenti", c.PreviousOccupations);
        }

        if (c.RiskFactors is { Count: > 0 })
        {
            yield return ("Fattori di rischio", string.Join(", ", c.RiskFactors));
        }

        if (c.RecentChanges is not null)
        {
            yield return ("Cambiamenti recenti", c.RecentChanges);
        }

        if (c.EnvironmentalRisks is not null)
        {
            yield return ("Rischi ambientali", c.EnvironmentalRisks);
        }
    }

    /// <summary>
    /// Delegates to the shared surgery, trauma and chronic-condition formatters; each list keeps
    /// its own numbering starting at 1, so "Intervento 1" and "Trauma 1" can both appear.
    /// </summary>
    private static IEnumerable<(string, string)> FieldsAnamnesiPatologicaRemota(AnamnesiPatologicaRemota c)
    {
        foreach (var item in FormatSurgeries(c.Surgeries))
        {
            yield return item;
        }

        foreach (var item in FormatTraumas(c.Traumas))
        {
            yield return item;
        }

        foreach (var item in FormatChronic(c.ChronicConditions))
        {
            yield return item;
        }

        if (c.PreviousMedications is not null)
        {
            yield return ("Farmaci pregressi", c.PreviousMedications);
        }
    }

    /// <summary>
    /// Same rows as FieldsAnamnesiPatologicaRemota, plus childhood infections, hospitalizations and
    /// transfusions; the list entries are joined with "; " into single rows.
    /// </summary>
    private static IEnumerable<(string, string)> FieldsAnamnesiPatologicaRemotaMedica(AnamnesiPatologicaRemotaMedica c)
    {
        foreach (var item in FormatSurgeries(c.Surgeries))
        {
            yield return item;
        }

        foreach (var item in FormatTraumas(c.Traumas))
        {
            yield return item;
        }

        foreach (var item in FormatChronic(c.ChronicConditions))
        {
            yield return item;
        }

        if (c.PreviousMedications is not null)
        {
            yield return ("Farmaci pregressi", c.PreviousMedications);
        }

        if (c.ChildhoodInfections is not null)
        {
            yield return ("Infezioni infantili", c.ChildhoodInfections);
        }

        if (c.Hospitalizations is { Count: > 0 })
        {
            yield return ("Ricoveri", string.Join("; ", c.Hospitalizations));
        }

        if (c.Transfusions is { Count: > 0 })
        {
            yield return ("Trasfusioni", string.Join("; ", c.Transfusions));
        }
    }

    /// <summary>
    /// All exams are joined into one row separated by "; ". Each entry is "Type (date): findings",
    /// or "Type: findings" without a date, with "—" for missing findings; the date uses the current
    /// culture.
    /// </summary>
    private static IEnumerable<(string, string)> FieldsAnamnesiPatologicaProssima(AnamnesiPatologicaProssima c)
    {
        if (c.Progression is not null)
        {
            yield return ("Evoluzione", c.Progression);
        }

        if (c.Exams is { Count: > 0 })
        {
            yield return ("Esami strumentali", string.Join("; ", c.Exams.Select(e =>
                e.Date.HasValue ? $"{e.Type} ({e.Date:dd/MM/yyyy}): {e.Findings ?? "—"}" : $"{e.Type}: {e.Findings ?? "—"}")));
        }

        if (c.TreatmentsTried is not null)
        {
            yield return ("Terapie tentate", c.TreatmentsTried);
        }

        if (c.Outcomes is not null)
        {
            yield return ("Esiti", c.Outcomes);
        }
    }

    /// <summary>
    /// Same exam formatting as FieldsAnamnesiPatologicaProssima, followed by three optional
    /// correlation rows.
    /// </summary>
    private static IEnumerable<(string, string)> FieldsAnamnesiPatologicaProssimaMedica(AnamnesiPatologicaProssimaMedica c)
    {
        if (c.Progression is not null)
        {
            yield return ("Evoluzione", c.Progression);
        }

        if (c.Exams is { Count: > 0 })
        {
            yield return ("Esami strumentali", string.Join("; ", c.Exams.Select(e =>
                e.Date.HasValue ? $"{e.Type} ({e.Date:dd/MM/yyyy}): {e.Findings ?? "—"}" : $"{e.Type}: {e.Findings ?? "—"}")));
        }

        if (c.TreatmentsTried is not null)
        {
            yield return ("Terapie tentate", c.TreatmentsTried);
        }

        if (c.Outcomes is not null)
        {
            yield return ("Esiti", c.Outcomes);
        }

        if (c.CorrelationWithMeals is not null)
        {
            yield return ("Correlazione con i pasti", c.CorrelationWithMeals);
        }

        if (c.CorrelationWithBreathing is not null)
        {
            yield return ("Correlazione con respiro", c.CorrelationWithBreathing);
        }

        if (c.CorrelationWithEffort is not null)
        {
            yield return ("Correlazione con sforzo", c.CorrelationWithEffort);
        }
    }

    /// <summary>
    /// Each relative gets its own row labeled with a 1-based number and the relationship; the value
    /// is the health status, else the cause of death, else "—".
    /// </summary>
    private static IEnumerable<(string, string)> FieldsAnamnesiFamiliare(AnamnesiFamiliare c)
    {
        if (c.Relatives is { Count: > 0 })
        {
            foreach (var (r, i) in c.Relatives.Select((x, i) => (x, i + 1)))
            {
                var statusValue = r.HealthStatus ?? r.CauseOfDeath ?? "—";
                yield return ($"Familiare {i} ({r.Relationship})", statusValue);
            }
        }

        if (c.HereditaryDiseases is { Count: > 0 })
        {
            yield return ("Malattie ereditarie", string.Join(", ", c.HereditaryDiseases));
        }

        if (c.Notes is not null)
        {
            yield return ("Note", c.Notes);
        }
    }

    /// <summary>
    /// All rows are optional. CigarettesPerDay uses the current culture, while PackYears uses It,
    /// so 12.5 prints as "12,5".
    /// </summary>
    private static IEnumerable<(string, string)> FieldsAnamnesiFisiologicaMedica(AnamnesiFisiologicaMedica c)
    {
        if (c.PerinatalData is not null)
        {
            yield return ("Dati perinatali", c.PerinatalData);
        }

        if (c.Diet is not null)
        {
            yield return ("Dieta", c.Diet);
        }

        if (c.WeightChanges is not null)
        {
            yield return ("Variazioni peso", c.WeightChanges);
        }

        if (c.PhysicalActivity is not null)
        {
            yield return ("Attività fisica", c.PhysicalActivity);
        }

        if (c.SleepWakeRhythm is not null)
        {
            yield return ("Ritmo sonno/veglia", c.SleepWakeRhythm);
        }

        if (c.CigarettesPerDay.HasValue)
        {
            yield return ("Sigarette/giorno", c.CigarettesPerDay.Value.ToString());
        }

        if (c.PackYears.HasValue)
        {
            yield return ("Pack-years", c.PackYears.Value.ToString("G", It));
        }

        if (c.AlcoholQuantity is not null)
        {
            yield return ("Alcool", c.AlcoholQuantity);
        }

        if (c.DrugUse is not null)
        {
            yield return ("Uso sostanze", c.DrugUse);
        }

        if (c.BowelDiuresisHabits is not null)
        {
            yield return ("Alvo/diuresi", c.BowelDiuresisHabits);
        }

        if (c.GynecologicalAndrologicalHistory is not null)
        {
            yield return ("Anamnesi gin./androl.", c.GynecologicalAndrologicalHistory);
        }
    }

    /// <summary>
    /// An empty or null list still yields "Nessuna registrata", so this critical section always
    /// appears when the component is present. Each allergy is "[Category] Allergen", with severity
    /// and reaction added when set.
    /// </summary>
    private static IEnumerable<(string, string)> FieldsAllergieIntolleranze(AllergieIntolleranze c)
    {
        if (c.Items is null || c.Items.Count == 0)
        {
            yield return ("Allergie/intolleranze", "Nessuna registrata");
        }
        else
        {
            foreach (var (a, i) in c.Items.Select((x, i) => (x, i + 1)))
            {
                var val = $"[{a.Category}] {a.Allergen}";
                if (a.Severity is not null)
                {
                    val += $" – Gravità: {a.Severity}";
                }

                if (a.Reaction is not null)
                {
                    val += $" – Reazione: {a.Reaction}";
                }

                yield return ($"Allergia {i}", val);
            }
        }
    }

    /// <summary>
    /// An empty or null list yields "Nessuna terapia in corso". Each drug is built as drug, then
    /// dosage after a space, posology after " – ", and " (integratore)" for supplements.
    /// </summary>
    private static IEnumerable<(string, string)> FieldsTerapiaFarmacologica(TerapiaFarmacologica c)
    {
        if (c.Medications is null || c.Medications.Count == 0)
        {
            yield return ("Farmaci", "Nessuna terapia in corso");
        }
        else
        {
            foreach (var (m, i) in c.Medications.Select((x, i) => (x, i + 1)))
            {
                var val = m.Drug;
                if (m.Dosage is not null)
                {
                    val += $" {m.Dosage}";
                }

                if (m.Posology is not null)
                {
                    val += $" – {m.Posology}";
                }

                if (m.IsSupplement)
                {
                    val += " (integratore)";
                }

                yield return ($"Farmaco {i}", val);
            }
        }
    }

    /// <summary>
    /// One row per body system that has a review item; missing systems are skipped. The order here
    /// starts with respiratory, while the medical variant starts with cardiovascular.
    /// </summary>
    private static IEnumerable<(string, string)> FieldsRevisioneSistemiOsteopatica(RevisioneSistemiOsteopatica c)
    {
        foreach (var item in FormatSystem("Respiratorio", c.Respiratory))
        {
            yield return item;
        }

        foreach (var item in FormatSystem("Cardiovascolare", c.Cardiovascular))
        {
            yield return item;
        }

        foreach (var item in FormatSystem("Gastrointestinale", c.Gastrointestinal))
        {
            yield return item;
        }

        foreach (var item in FormatSystem("Genitourinario", c.Genitourinary))
        {
            yield return item;
        }

        foreach (var item in FormatSystem("Visivo", c.Visual))
        {
            yield return item;
        }

        foreach (var item in FormatSystem("Stomatognatico", c.Stomatognathic))
        {
            yield return item;
        }
    }

    /// <summary>
    /// Same row format as the osteopathic review but with nine systems; both codes share the title
    /// "Revisione dei Sistemi".
    /// </summary>
    private static IEnumerable<(string, string)> FieldsRevisioneSistemiMedica(RevisioneSistemiMedica c)
    {
        foreach (var item in FormatSystem("Cardiovascolare", c.Cardiovascular))
        {
            yield return item;
        }

        foreach (var item in FormatSystem("Respiratorio", c.Respiratory))
        {
            yield return item;
        }

        foreach (var item in FormatSystem("Gastrointestinale", c.Gastrointestinal))
        {
            yield return item;
        }

        foreach (var item in FormatSystem("Genitourinario", c.Genitourinary))
        {
            yield return item;
        }

        foreach (var item in FormatSystem("Neurologico", c.Neurological))
        {
            yield return item;
        }

        foreach (var item in FormatSystem("Endocrino", c.Endocrine))
        {
            yield return item;
        }

        foreach (var item in FormatSystem("Emopoietico", c.Hematopoietic))
        {
            yield return item;
        }

        foreach (var item in FormatSystem("Osteoarticolare", c.Osteoarticular))
        {
            yield return item;
        }

        foreach (var item in FormatSystem("Tegumentario", c.Integumentary))
        {
            yield return item;
        }
    }

    /// <summary>
    /// Dominance is printed with its default ToString; assistive devices are joined with commas.
    /// </summary>
    private static IEnumerable<(string, string)> FieldsValutazioneBiomeccanica(ValutazioneBiomeccanica c)
    {
        if (c.Dominance.HasValue)
        {
            yield return ("Dominanza", c.Dominance.Value.ToString());
        }

        if (c.AssistiveDevices is { Count: > 0 })
        {
            yield return ("Ausili", string.Join(", ", c.AssistiveDevices));
        }

        if (c.RecentEquipmentChanges is not null)
        {
            yield return ("Cambiamenti attrezzatura", c.RecentEquipmentChanges);
        }

        if (c.MobilityNotes is not null)
        {
            yield return ("Note mobilità", c.MobilityNotes);
        }
    }

    /// <summary>
    /// The five boolean flags are merged into one row that is always yielded, showing "Nessuna"
    /// when none is set, so this critical section always appears when the component is present.
    /// </summary>
    private static IEnumerable<(string, string)> FieldsRedFlags(RedFlags c)
    {
        var posFlags = new List<string>();
        if (c.UnexplainedWeightLoss)
        {
            posFlags.Add("perdita peso inspiegabile");
        }

        if (c.ConstantNightPain)
        {
            posFlags.Add("dolore notturno costante");
        }

        if (c.Fever)
        {
            posFlags.Add("febbre");
        }

        if (c.RecentTraumaElderly)
        {
            posFlags.Add("trauma recente in anziano");
        }

        if (c.ProlongedCorticosteroidUse)
        {
            posFlags.Add("corticosteroidi prolungati");
        }

        yield return ("Red flags positive", posFlags.Count == 0 ? "Nessuna" : string.Join(", ", posFlags));

        if (c.OtherFlags is not null)
        {
            yield return ("Altre flags", c.OtherFlags);
        }
    }

    /// <summary>
    /// Episodes are joined with "; ". Surgeries and traumas reuse the shared formatters, and
    /// related exams are printed without dates.
    /// </summary>
    private static IEnumerable<(string, string)> FieldsAnamnesiLocomotore(AnamnesiLocomotore c)
    {
        if (c.PreviousEpisodes is { Count: > 0 })
        {
            yield return ("Episodi precedenti", string.Join("; ", c.PreviousEpisodes));
        }

        foreach (var item in FormatSurgeries(c.OrthopedicSurgeries))
        {
            yield return item;
        }

        foreach (var item in FormatTraumas(c.TraumaHistory))
        {
            yield return item;
        }

        if (c.RelatedExams is { Count: > 0 })
        {
            yield return ("Esami correlati", string.Join("; ", c.RelatedExams.Select(e => $"{e.Type}: {e.Findings ?? "—"}")));
        }

        if (c.PostOpProtocolNotes is not null)
        {
            yield return ("Note post-op", c.PostOpProtocolNotes);
        }
    }

    /// <summary>
    /// Three optional free-text rows; none set means no section.
    /// </summary>
    private static IEnumerable<(string, string)> FieldsMotivoConsultazionePsicologica(MotivoConsultazionePsicologica c)
    {
        if (c.PresentedProblem is not null)
        {
            yield return ("Problema presentato", c.PresentedProblem);
        }

        if (c.Expectations is not null)
        {
            yield return ("Aspettative", c.Expectations);
        }

        if (c.TriggerEvent is not null)
        {
            yield return ("Evento precipitante", c.TriggerEvent);
        }
    }

    /// <summary>
    /// Seven optional free-text rows, printed in a fixed order.
    /// </summary>
    private static IEnumerable<(string, string)> FieldsStoriaProblemaPsicologico(StoriaProblemaPsicologico c)
    {
        if (c.Onset is not null)
        {
            yield return ("Esordio", c.Onset);
        }

        if (c.FrequencyIntensityDuration is not null)
        {
            yield return ("Frequenza/intensità", c.FrequencyIntensityDuration);
        }

        if (c.WorkSchoolImpact is not null)
        {
            yield return ("Impatto lavorativo", c.WorkSchoolImpact);
        }

        if (c.SocialImpact is not null)
        {
            yield return ("Impatto sociale", c.SocialImpact);
        }

        if (c.AffectiveImpact is not null)
        {
            yield return ("Impatto affettivo", c.AffectiveImpact);
        }

        if (c.FamilyImpact is not null)
        {
            yield return ("Impatto familiare", c.FamilyImpact);
        }

        if (c.PreviousAttempts is not null)
        {
            yield return ("Tentativi precedenti", c.PreviousAttempts);
        }
    }

    /// <summary>
    /// Six optional free-text rows covering personal history, printed in a fixed order.
    /// </summary>
    private static IEnumerable<(string, string)> FieldsStoriaPersonaleSviluppo(StoriaPersonaleSviluppo c)
    {
        if (c.ChildhoodAdolescence is not null)
        {
            yield return ("Infanzia/adolescenza", c.ChildhoodAdolescence);
        }

        if (c.Education is not null)
        {
            yield return ("Istruzione", c.Education);
        }

        if (c.Career is not null)
        {
            yield return ("Carriera", c.Career);
        }

        if (c.AffectiveLife is not null)
        {
            yield return ("Vita affettiva", c.AffectiveLife);
        }

        if (c.FamilyOfOrigin is not null)
        {
            yield return ("Famiglia di origine", c.FamilyOfOrigin);
        }

        if (c.CurrentFamily is not null)
        {
            yield return ("Famiglia attuale", c.CurrentFamily);
        }
    }

    /// <summary>
    /// Traits and coping mechanisms are each joined with commas into one row; strengths and
    /// interests is free text.
    /// </summary>
    private static IEnumerable<(string, string)> FieldsProfiloPersonalita(ProfiloPersonalita c)
    {
        if (c.Traits is { Count: > 0 })
        {
            yield return ("Tratti", string.Join(", ", c.Traits));
        }

        if (c.CopingMechanisms is { Count: > 0 })
        {
            yield return ("Meccanismi di coping", string.Join(", ", c.CopingMechanisms));
        }

        if (c.StrengthsAndInterests is not null)
        {
            yield return ("Risorse e interessi", c.StrengthsAndInterests);
        }
    }

    /// <summary>
    /// Each psychiatric drug gets its own numbered row, built the same way as in
    /// FieldsTerapiaFarmacologica but without the supplement marker.
    /// </summary>
    private static IEnumerable<(string, string)> FieldsAnamnesiPsichiatrica(AnamnesiPsichiatrica c)
    {
        if (c.PhysicalConditionsImpacting is not null)
        {
            yield return ("Condizioni fisiche correlate", c.PhysicalConditionsImpacting);
        }

        if (c.PreviousPsychologicalPaths is not null)
        {
            yield return ("Percorsi psicologici pregressi", c.PreviousPsychologicalPaths);
        }

        if (c.PsychiatricConsults is not null)
        {
            yield return ("Consulenze psichiatriche", c.PsychiatricConsults);
        }

        if (c.Psychopharmaceuticals is { Count: > 0 })
        {
            foreach (var (m, i) in c.Psychopharmaceuticals.Select((x, i) => (x, i + 1)))
            {
                var val = m.Drug;
                if (m.Dosage is not null)
                {
                    val += $" {m.Dosage}";
                }

                if (m.Posology is not null)
                {
                    val += $" – {m.Posology}";
                }

                yield return ($"Psicofarmaco {i}", val);
            }
        }

        if (c.SubstanceUse is not null)
        {
            yield return ("Uso sostanze", c.SubstanceUse);
        }
    }

    /// <summary>
    /// Each risk level is shown only when set, translated by MapRisk; the plan and notes are free
    /// text.
    /// </summary>
    private static IEnumerable<(string, string)> FieldsRischioClinico(RischioClinico c)
    {
        if (c.SuicidalIdeation.HasValue)
        {
            yield return ("Ideazione suicidaria", MapRisk(c.SuicidalIdeation.Value));
        }

        if (c.SelfHarmRisk.HasValue)
        {
            yield return ("Rischio autolesività", MapRisk(c.SelfHarmRisk.Value));
        }

        if (c.HeteroAggressionRisk.HasValue)
        {
            yield return ("Rischio eteroaggressività", MapRisk(c.HeteroAggressionRisk.Value));
        }

        if (c.SafetyPlan is not null)
        {
            yield return ("Piano di sicurezza", c.SafetyPlan);
        }

        if (c.AssessmentNotes is not null)
        {
            yield return ("Note di valutazione", c.AssessmentNotes);
        }
    }

    // ---------------------------------------------------------
    //  UTILITIES
    // ---------------------------------------------------------
    private static IEnumerable<(string, string)> FormatSurgeries(IReadOnlyList<SurgicalHistoryItem>? list)
    {
        // Null and empty lists both produce no rows.
        if (list is null || list.Count == 0)
        {
            yield break;
        }
        // The index is 0-based here and has 1 added in the label, so the first surgery is
        // "Intervento 1".
        foreach (var (s, i) in list.Select((x, i) => (x, i)))
        {
            // For a surgery of type T with complications "c" and scars present, the value is "T
            // (date) – compl.: c – cicatrici presenti"; the date uses the current culture.
            string val = s.Date.HasValue ? $"{s.Type} ({s.Date:dd/MM/yyyy})" : s.Type;
            if (s.Complications is not null)
            {
                val += $" – compl.: {s.Complications}";
            }

            if (s.ScarsPresent)
            {
                val += " – cicatrici presenti";
            }

            yield return ($"Intervento {i + 1}", val);
        }
    }

    /// <summary>
    /// Same pattern as FormatSurgeries: no rows for null or empty input, 1-based "Trauma n" labels,
    /// date in parentheses when set, mechanism added after " – meccanismo: ".
    /// </summary>
    private static IEnumerable<(string, string)> FormatTraumas(IReadOnlyList<TraumaHistoryItem>? list)
    {
        if (list is null || list.Count == 0)
        {
            yield break;
        }
        foreach (var (t, i) in list.Select((x, i) => (x, i)))
        {
            string val = t.Date.HasValue ? $"{t.Description} ({t.Date:dd/MM/yyyy})" : t.Description;
            if (t.Mechanism is not null)
            {
                val += $" – meccanismo: {t.Mechanism}";
            }

            yield return ($"Trauma {i + 1}", val);
        }
    }

    /// <summary>
    /// Same pattern for chronic conditions: the diagnosis date goes in parentheses after
    /// "diagnosi", and notes are added after " – ".
    /// </summary>
    private static IEnumerable<(string, string)> FormatChronic(IReadOnlyList<ChronicCondition>? list)
    {
        if (list is null || list.Count == 0)
        {
            yield break;
        }
        foreach (var (cond, i) in list.Select((x, i) => (x, i)))
        {
            string val = cond.DiagnosisDate.HasValue ? $"{cond.Name} (diagnosi {cond.DiagnosisDate:dd/MM/yyyy})" : cond.Name;
            if (cond.Notes is not null)
            {
                val += $" – {cond.Notes}";
            }

            yield return ($"Patologia cronica {i + 1}", val);
        }
    }

    /// <summary>
    /// Yields at most one row per system and nothing when the item is null.
    /// </summary>
    private static IEnumerable<(string, string)> FormatSystem(string label, SystemReviewItem? item)
    {
        if (item is null)
        {
            yield break;
        }

        // HasIssue is three-state: true gives "Sì", false "No", and null "N/V". With notes "x" and
        // an issue the value is "Sì – x".
        var statusText = item.HasIssue.HasValue ? (item.HasIssue.Value ? "Sì" : "No") : "N/V";
        var valueStr   = item.Notes is not null ? $"{statusText} – {item.Notes}" : statusText;
        yield return (label, valueStr);
    }

    /// <summary>
    /// Translates the four known risk levels; any other value falls back to its enum name.
    /// </summary>
    private static string MapRisk(RiskLevel level)
    {
        return level switch
        {
            RiskLevel.None      => "Assente",
            RiskLevel.Passive   => "Passivo",
            RiskLevel.Active    => "Attivo",
            RiskLevel.Imminent  => "Imminente",
            _ => level.ToString()
        };
    }

    /// <summary>
    /// Section titles in Italian. The three critical components carry a "[ ! ]" marker, both system
    /// review codes share one title, and unlisted codes show their enum name.
    /// </summary>
    private static string SectionTitle(AnamnesisComponentCode code)
    {
        return code switch
        {
            AnamnesisComponentCode.ContattiEmergenza => "Contatti di Emergenza",
            AnamnesisComponentCode.MedicoCurante => "Medico Curante",
            AnamnesisComponentCode.Consensi => "Consensi",
            AnamnesisComponentCode.MotivoConsulto => "Motivo del Consulto",
            AnamnesisComponentCode.CaratteristicheDolore => "Caratteristiche del Dolore",
            AnamnesisComponentCode.BodyChart => "Body Chart",
            AnamnesisComponentCode.SintomiAssociati => "Sintomi Associati",
            AnamnesisComponentCode.LimitazioniFunzionali => "Limitazioni Funzionali",
            AnamnesisComponentCode.StileDiVita => "Stile di Vita",
            AnamnesisComponentCode.AnamnesiGinecologica => "Anamnesi Ginecologica",
            AnamnesisComponentCode.AnamnesiLavorativa => "Anamnesi Lavorativa",
            AnamnesisComponentCode.AnamnesiPatologicaRemota => "Anamnesi Patologica Remota",
            AnamnesisComponentCode.AnamnesiPatologicaRemotaMedica => "Anamnesi Patologica Remota (Medica)",
            AnamnesisComponentCode.AnamnesiPatologicaProssima => "Anamnesi Patologica Prossima",
            AnamnesisComponentCode.AnamnesiPatologicaProssimaMedica => "Anamnesi Patologica Prossima (Medica)",
            AnamnesisComponentCode.AnamnesiFamiliare => "Anamnesi Familiare",
            AnamnesisComponentCode.AnamnesiFisiologicaMedica => "Anamnesi Fisiologica",
            AnamnesisComponentCode.AllergieIntolleranze => "Allergie e Intolleranze [ ! ]",
            AnamnesisComponentCode.TerapiaFarmacologica => "Terapia Farmacologica",
            AnamnesisComponentCode.RevisioneSistemiOsteopatica => "Revisione dei Sistemi",
            AnamnesisComponentCode.RevisioneSistemiMedica => "Revisione dei Sistemi",
            AnamnesisComponentCode.ValutazioneBiomeccanica => "Valutazione Biomeccanica",
            AnamnesisComponentCode.RedFlags => "Red Flags [ ! ]",
            AnamnesisComponentCode.AnamnesiLocomotore => "Anamnesi Locomotore",
            AnamnesisComponentCode.MotivoConsultazionePsicologica => "Motivo della Consultazione Psicologica",
            AnamnesisComponentCode.StoriaProblemaPsicologico => "Storia del Problema Psicologico",
            AnamnesisComponentCode.StoriaPersonaleSviluppo => "Storia Personale e di Sviluppo",
            AnamnesisComponentCode.ProfiloPersonalita => "Profilo di Personalita'",
            AnamnesisComponentCode.AnamnesiPsichiatrica => "Anamnesi Psichiatrica",
            AnamnesisComponentCode.RischioClinico => "Rischio Clinico [ ! ]",
            _ => code.ToString()
        };
    }

    /// <summary>
    /// The three codes that get the dark red title bar; they are the same three that SectionTitle
    /// marks with "[ ! ]".
    /// </summary>
    private static bool IsCritical(AnamnesisComponentCode code)
    {
        return code == AnamnesisComponentCode.AllergieIntolleranze ||
               code == AnamnesisComponentCode.RedFlags ||
               code == AnamnesisComponentCode.RischioClinico;
    }

    /// <summary>
    /// Shape of one stroke in the drawing JSON. Properties missing from the JSON keep these
    /// defaults: no points, red, size 4, not an eraser.
    /// </summary>
    private sealed class PdfStrokeDto
    {
        /// <summary>
        /// Points are used as pixel coordinates on the 600×800 canvas, with no scaling, so the
        /// source must use the same space.
        /// </summary>
        [JsonPropertyName("points")]
        public List<PdfPointDto> Points { get; set; } = [];

        [JsonPropertyName("color")]
        public string Color { get; set; } = "#FF0000";

        /// <summary>
        /// Line width in pixels for free lines; for text it is multiplied by 2.5 to get the font
        /// size.
        /// </summary>
        [JsonPropertyName("size")]
        public double Size { get; set; } = 4;

        /// <summary>
        /// Eraser lines clear pixels on the stroke layer; eraser text and eraser symbols are not
        /// drawn.
        /// </summary>
        [JsonPropertyName("eraser")]
        public bool IsEraser { get; set; }

        /// <summary>
        /// Text is drawn only when textX and textY are also present; otherwise the stroke falls
        /// through to the symbol or line checks.
        /// </summary>
        [JsonPropertyName("text")]
        public string? Text { get; set; }

        [JsonPropertyName("textX")]
        public double? TextX { get; set; }

        [JsonPropertyName("textY")]
        public double? TextY { get; set; }

        /// <summary>
        /// Only whether this is non-null matters; every symbol is drawn as a filled circle.
        /// </summary>
        [JsonPropertyName("symbol")]
        public string? SymbolKey { get; set; }

        /// <summary>
        /// Circle diameter in pixels; when missing, 24 is used.
        /// </summary>
        [JsonPropertyName("symSize")]
        public double? SymbolSize { get; set; }
    }

    /// <summary>
    /// One point of a stroke, read from lowercase "x" and "y" JSON properties.
    /// </summary>
    private sealed class PdfPointDto
    {
        [JsonPropertyName("x")]
        public double X { get; set; }

        [JsonPropertyName("y")]
        public double Y { get; set; }
    }
}
