/*
 * Bundles a body chart view's keys and label with its raw background image bytes.
 */
namespace Lorrenix.Application.PatientFiles.Pdf;

public sealed record BodyChartViewExportData(
    string Visuale,
    string ViewKey,
    string Label,
    byte[] BackgroundBytes);
