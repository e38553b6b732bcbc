/*
 * Extracts a Fatture in Cloud ZIP export into a uniquely named temporary folder, looks there for
 * four XLS files with fixed names, and passes each one it finds to its parser. The four result
 * lists are combined into one export DTO. A missing file gives an empty list, not an error. Any
 * exception thrown by extraction or by a parser is returned as a Failure with the ZipExtractError
 * code. The temporary folder is deleted in a finally block whatever the outcome.
 */
using System.IO.Compression;
using ErrorOr;
using Lorrenix.Application.DataMigration.FattureInCloud;
using Lorrenix.Infrastructure.Port.FattureInCloud.Parsing;

namespace Lorrenix.Infrastructure.Port.FattureInCloud;

/// <summary>
/// Importer per file ZIP esportati da Fatture in Cloud contenenti file XLS (lista clienti, fornitori,
/// prodotti, riepilogo economico). Il file ZIP viene estratto in una cartella temporanea e i file
/// vengono poi analizzati tramite ExcelDataReader.
/// </summary>
internal sealed class FattureInCloudImporter : IFattureInCloudImporter
{
    private const string ClientiFileName = "lista clienti.xls";
    private const string FornitoriFileName = "lista fornitori.xls";
    private const string ProdottiFileName = "prodotti e servizi.xls";
    private const string RiepilogoFileName = "riepilogo economico.xls";

    public ErrorOr<FattureInCloudExportDto> ParseZip(string zipFilePath)
    {
        if (!File.Exists(zipFilePath))
        {
            return Error.NotFound(
                "FattureInCloud.ZipNotFound",
                $"File non trovato: {zipFilePath}");
        }

        // The "N" GUID format is 32 hex digits with no hyphens, so concurrent imports never share
        // a folder.
        var tempFolder = Path.Combine(Path.GetTempPath(), $"fic-import-{Guid.NewGuid():N}");
        try
        {
            // The folder is new, so overwriting only matters when the archive itself holds two
            // entries with the same path; the later entry replaces the earlier.
            ZipFile.ExtractToDirectory(zipFilePath, tempFolder, overwriteFiles: true);
            // Parsing must happen inside the try, before finally removes the extracted files that
            // the parsers open by path.
            return ParseFolder(tempFolder);
        }
        catch (Exception ex)
        {
            return Error.Failure(
                "FattureInCloud.ZipExtractError",
                $"Errore durante l'estrazione del file ZIP: {ex.Message}");
        }
        finally
        {
            if (Directory.Exists(tempFolder))
            {
                // The delete is recursive because the archive may contain subfolders, which
                // FindFile also searches.
                Directory.Delete(tempFolder, recursive: true);
            }
        }
    }

    private static ErrorOr<FattureInCloudExportDto> ParseFolder(string folderPath)
    {
        var clientiPath = FindFile(folderPath, ClientiFileName);
        var fornitoriPath = FindFile(folderPath, FornitoriFileName);
        var prodottiPath = FindFile(folderPath, ProdottiFileName);
        var riepilogoPath = FindFile(folderPath, RiepilogoFileName);

        var clienti = clientiPath != null
            ? ClientiXlsParser.Parse(clientiPath)
            : Array.Empty<FattureInCloudClienteDto>();

        var fornitori = fornitoriPath != null
            ? FornitoriXlsParser.Parse(fornitoriPath)
            : Array.Empty<FattureInCloudFornitoreDto>();

        var prodotti = prodottiPath != null
            ? ProdottiXlsParser.Parse(prodottiPath)
            : Array.Empty<FattureInCloudProdottoDto>();

        var fattureEmesse = riepilogoPath != null
            ? RiepilogoEconomicoXlsParser.Parse(riepilogoPath)
            : Array.Empty<FattureInCloudFatturaEmessaDto>();

        return new FattureInCloudExportDto(clienti, fornitori, prodotti, fattureEmesse);
    }

    /// <summary>
    /// Returns the file at the folder root if present; otherwise it searches every subdirectory
    /// using the name as a wildcard-free pattern. It returns null when nothing matches, and the
    /// first enumerated hit when several do.
    /// </summary>
    private static string? FindFile(string folderPath, string fileName)
    {
        var exact = Path.Combine(folderPath, fileName);
        if (File.Exists(exact)) return exact;

        return Directory.EnumerateFiles(folderPath, fileName, SearchOption.AllDirectories)
            .FirstOrDefault();
    }
}
