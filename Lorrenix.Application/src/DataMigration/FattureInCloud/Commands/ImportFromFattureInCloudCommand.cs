/*
 * Request, answered via IRequest with ErrorOr, to import from a zip file path; clients, suppliers
 * and products default on, sales invoices off.
 */
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.DataMigration.FattureInCloud.Commands;

public sealed record ImportFromFattureInCloudCommand(
    string ZipFilePath,
    bool ImportClienti = true,
    bool ImportFornitori = true,
    bool ImportProdotti = true,
    bool ImportFattureVendita = false) : IRequest<ErrorOr<FattureInCloudImportResult>>;
