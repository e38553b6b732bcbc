/*
 * Parses an export zip at a file path into a DTO or an error.
 */
using ErrorOr;

namespace Lorrenix.Application.DataMigration.FattureInCloud;

public interface IFattureInCloudImporter
{
    ErrorOr<FattureInCloudExportDto> ParseZip(string zipFilePath);
}
