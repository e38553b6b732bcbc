/*
 * Scans every row of the first worksheet as a small state machine. Rows starting with '#' are
 * section headings, and inFattureEmesse records whether the current section is the issued-invoices
 * one. A "Totale" row closes the section. Inside the section, only rows with a numeric progressive
 * in column 0 and a date in column 1 become invoice DTOs.
 */
using System.Data;
using ExcelDataReader;
using Lorrenix.Application.DataMigration.FattureInCloud;

namespace Lorrenix.Infrastructure.Port.FattureInCloud.Parsing;

/// <summary>
/// Legge <c>riepilogo economico.xls</c>, estraendo solo le righe dalla sezione
/// delle fatture emesse (esclusa la sezione corrispettivi).
/// La col 0 contiene il progressivo numerico; le intestazioni sono stringhe.
/// </summary>
internal static class RiepilogoEconomicoXlsParser
{
    internal static IReadOnlyList<FattureInCloudFatturaEmessaDto> Parse(string filePath)
    {
        using var stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        using var reader = ExcelReaderFactory.CreateReader(stream);

        var result = new List<FattureInCloudFatturaEmessaDto>();
        // Starts false, so rows before the first heading are ignored.
        bool inFattureEmesse = false;

        while (reader.Read())
        {
            var col0 = reader.GetValue(0);
            // Trimming keeps leading spaces from hiding a '#' or "Totale".
            var col0Str = col0?.ToString()?.Trim();

            // Rileva l'intestazione di sezione
            if (col0Str is not null && col0Str.StartsWith('#'))
            {
                // Every '#' heading resets the flag. It turns on only if the heading contains
                // "emessa" in any letter case; any other heading turns it off.
                inFattureEmesse = col0Str.Contains("emessa", StringComparison.OrdinalIgnoreCase);
                continue;
            }

            // Riga "Totale" chiude la sezione
            if (col0Str is not null && col0Str.Equals("Totale", StringComparison.OrdinalIgnoreCase))
            {
                inFattureEmesse = false;
                continue;
            }

            if (!inFattureEmesse) continue;

            // Le righe dati hanno col 0 numerico (progressivo)
            if (col0 is not double progressivo) continue;

            // Guards the GetValue(1) call for rows that have only one cell.
            if (reader.FieldCount <= 1) continue;

            var dataObj = reader.GetValue(1);
            // Rows whose column 1 is not a date cell are skipped.
            if (dataObj is not DateTime dataEmissione) continue;

            result.Add(new FattureInCloudFatturaEmessaDto(
                Numero: (int)progressivo,
                Data: DateOnly.FromDateTime(dataEmissione),
                ClienteNome: XlsReaderHelper.GetString(reader, 2) ?? string.Empty,
                VatNumber: XlsReaderHelper.GetString(reader, 4) ?? string.Empty,
                CodiceFiscale: XlsReaderHelper.GetString(reader, 3) ?? string.Empty,
                Imponibile: XlsReaderHelper.GetDecimal(reader, 5),
                Iva: XlsReaderHelper.GetDecimal(reader, 6),
                RivalsaInps: 0m,
                CassaPrevidenziale: 0m,
                AltraCassaPrevidenziale: 0m
            ));
        }

        return result;
    }
}
