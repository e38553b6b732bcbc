/*
 * Groups the Clienti, Fornitori, Prodotti and FattureEmesse lists into one record. Its generated
 * equality compares the list references, not what the lists contain.
 */
using System.Collections.Generic;

namespace Lorrenix.Application.DataMigration.FattureInCloud;

public sealed record FattureInCloudExportDto(
    IReadOnlyList<FattureInCloudClienteDto> Clienti,
    IReadOnlyList<FattureInCloudFornitoreDto> Fornitori,
    IReadOnlyList<FattureInCloudProdottoDto> Prodotti,
    IReadOnlyList<FattureInCloudFatturaEmessaDto> FattureEmesse
    );
