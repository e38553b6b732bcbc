/*
 * Reads the first worksheet of the supplier list the same way as the client parser: it skips the
 * header row and keeps rows whose column 0 is non-blank. Email and fiscal code are read from
 * columns 14 and 11, a different layout from the client sheet.
 */
using System.Data;
using ExcelDataReader;
using Lorrenix.Application.DataMigration.FattureInCloud;

namespace Lorrenix.Infrastructure.Port.FattureInCloud.Parsing;

/// <summary>
/// Legge <c>lista fornitori.xls</c>.
/// </summary>
internal static class FornitoriXlsParser
{
    internal static IReadOnlyList<FattureInCloudFornitoreDto> Parse(string filePath)
    {
        using var stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        using var reader = ExcelReaderFactory.CreateReader(stream);

        // The first Read skips the header; a sheet with no rows returns an empty list.
        if (!reader.Read())
            return [];

        var result = new List<FattureInCloudFornitoreDto>();

        while (reader.Read())
        {
            // Rows with a blank column 0, such as spacer rows, are dropped; the code itself is not
            // stored.
            var codice = XlsReaderHelper.GetString(reader, 0);
            if (string.IsNullOrWhiteSpace(codice))
                continue;

            // Paese and PecAddress are always null. Denominazione becomes an empty string when
            // blank.
            result.Add(new FattureInCloudFornitoreDto(
                Denominazione: XlsReaderHelper.GetString(reader, 2) ?? string.Empty,
                Indirizzo: XlsReaderHelper.GetString(reader, 5),
                Comune: XlsReaderHelper.GetString(reader, 7),
                Cap: XlsReaderHelper.GetCap(reader, 4),
                Provincia: XlsReaderHelper.GetString(reader, 8),
                Paese: null,
                Email: XlsReaderHelper.GetString(reader, 14),
                Telefono: XlsReaderHelper.GetString(reader, 10),
                VatNumber: XlsReaderHelper.GetString(reader, 12),
                FiscalCode: XlsReaderHelper.GetString(reader, 11),
                PecAddress: null
            ));
        }

        return result;
    }
}
