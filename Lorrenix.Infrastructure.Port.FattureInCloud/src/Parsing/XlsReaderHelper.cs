/*
 * Converts one cell of the current row into a trimmed string, a decimal or a postal code. When the
 * column index is past the row's FieldCount, or the cell is empty or cannot be converted, it
 * returns null or 0. This lets the parsers read fixed column positions without checking how wide
 * each row is.
 */
using System.Data;
using System.Globalization;
using ExcelDataReader;

namespace Lorrenix.Infrastructure.Port.FattureInCloud.Parsing;

internal static class XlsReaderHelper
{
    internal static string? GetString(IExcelDataReader reader, int col)
    {
        if (col >= reader.FieldCount) return null;
        var value = reader.GetValue(col);
        return value switch
        {
            null => null,
            string s => string.IsNullOrWhiteSpace(s) ? null : s.Trim(),
            double d => d.ToString("G"),
            _ => value.ToString()?.Trim()
        };
    }

    internal static decimal GetDecimal(IExcelDataReader reader, int col)
    {
        if (col >= reader.FieldCount) return 0m;
        var value = reader.GetValue(col);
        return value switch
        {
            double d => (decimal)d,
            string s when decimal.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out var d) => d,
            _ => 0m
        };
    }

    /// <summary>
    /// Gestisce il caso CAP come numerico in Excel (es. 47891 invece di "47891")
    /// aggiungendo lo zero-padding a 5 cifre.
    /// </summary>
    internal static string? GetCap(IExcelDataReader reader, int col)
    {
        if (col >= reader.FieldCount) return null;
        var value = reader.GetValue(col);
        return value switch
        {
            null => null,
            double d when d > 0 => ((int)d).ToString("D5"),
            string s when !string.IsNullOrWhiteSpace(s) => s.Trim(),
            _ => null
        };
    }
}
