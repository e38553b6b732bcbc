/*
 * Reads the first worksheet of the client list, treating the first row as a header. Each later row
 * with a non-blank column 0 becomes a client DTO built from fixed column positions through
 * XlsReaderHelper.
 */
using System.Data;
using ExcelDataReader;
using Lorrenix.Application.DataMigration.FattureInCloud;

namespace Lorrenix.Infrastructure.Port.FattureInCloud.Parsing;

/// <summary>
/// Legge <c>lista clienti.xls</c>.
/// </summary>
internal static class ClientiXlsParser
{
    internal static IReadOnlyList<FattureInCloudClienteDto> Parse(string filePath)
    {
        using var stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        using var reader = ExcelReaderFactory.CreateReader(stream);

        // The first Read consumes the header row; an empty sheet yields an empty list.
        if (!reader.Read())
            return [];

        var result = new List<FattureInCloudClienteDto>();

        while (reader.Read())
        {
            // Column 0 only decides whether the row is kept; its value is not copied into the DTO.
            var codice = XlsReaderHelper.GetString(reader, 0);
            if (string.IsNullOrWhiteSpace(codice))
                continue;

            // Only Denominazione falls back to an empty string; other fields stay null when the
            // cell is blank or past the row's end. SdiCode and IndirizzoSpedizione are always null
            // here.
            result.Add(new FattureInCloudClienteDto(
                Denominazione: XlsReaderHelper.GetString(reader, 2) ?? string.Empty,
                Indirizzo: XlsReaderHelper.GetString(reader, 5),
                Comune: XlsReaderHelper.GetString(reader, 7),
                Cap: XlsReaderHelper.GetCap(reader, 4),
                Provincia: XlsReaderHelper.GetString(reader, 8),
                Paese: XlsReaderHelper.GetString(reader, 21),
                Email: XlsReaderHelper.GetString(reader, 11),
                Telefono: XlsReaderHelper.GetString(reader, 10),
                Fax: XlsReaderHelper.GetString(reader, 20),
                VatNumber: XlsReaderHelper.GetString(reader, 12),
                FiscalCode: XlsReaderHelper.GetString(reader, 14),
                PecAddress: XlsReaderHelper.GetString(reader, 15),
                SdiCode: null,
                IndirizzoSpedizione: null
            ));
        }

        return result;
    }
}
