/*
 * Reads the first worksheet of the products list, skipping its header row. Each row that has a
 * name in column 2 becomes a product DTO. Column 1 (type) and column 7 (status) are not read, so
 * every named row is included whatever its type or status.
 */
using System.Data;
using ExcelDataReader;
using Lorrenix.Application.DataMigration.FattureInCloud;

namespace Lorrenix.Infrastructure.Port.FattureInCloud.Parsing;

/// <summary>
/// Legge <c>prodotti e servizi.xls</c>.
/// Colonne: Codice=0, Tipo (Prodotto/Servizio/Metodo pagamento)=1, Nome=2,
/// Categoria=3, Prezzo netto=4, Aliquota IVA=6, Stato (Attivo/Non attivo)=7, Tipo dato=8
/// </summary>
internal static class ProdottiXlsParser
{
    internal static IReadOnlyList<FattureInCloudProdottoDto> Parse(string filePath)
    {
        using var stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        using var reader = ExcelReaderFactory.CreateReader(stream);

        // The first Read consumes the header row; an empty sheet gives an empty list.
        if (!reader.Read())
            return [];

        var result = new List<FattureInCloudProdottoDto>();

        while (reader.Read())
        {
            // Rows are filtered on the name, not on the code, so a row without a code is still
            // imported with Codice set to an empty string.
            var nome = XlsReaderHelper.GetString(reader, 2);
            if (string.IsNullOrWhiteSpace(nome))
                continue;

            result.Add(new FattureInCloudProdottoDto(
                Categoria: XlsReaderHelper.GetString(reader, 3) ?? string.Empty,
                Codice: XlsReaderHelper.GetString(reader, 0) ?? string.Empty,
                Nome: nome,
                Descrizione: string.Empty,
                PrezzoNetto: XlsReaderHelper.GetDecimal(reader, 4),
                AliquotaIva: XlsReaderHelper.GetDecimal(reader, 6),
                DescrizioneAliquotaIva: string.Empty,
                UnitaDiMisura: string.Empty
            ));
        }

        return result;
    }
}
