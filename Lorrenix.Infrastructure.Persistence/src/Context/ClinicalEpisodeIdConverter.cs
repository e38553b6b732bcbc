/*
 * Converts ClinicalEpisodeId values to strings and back so they can be persisted as text; a stored
 * id survives a round trip only if both directions agree on one format.
 */
using System.Text.Json;
using System.Threading.Channels;
using BLite.Bson;
using BLite.Core;
using BLite.Core.Collections;
using BLite.Core.Indexing;
using BLite.Core.Metadata;
using BLite.Core.Storage;
using BLite.Core.Transactions;
using BLite.Core.Catalog;
using Lorrenix.Infrastructure.Persistence.Documents;
using Lorrenix.Infrastructure.Persistence.Documents.Filters;
using Lorrenix.Domain.PatientFiles;

namespace Lorrenix.Infrastructure.Persistence.Context;

/// <summary>
/// Comparable value converter implementation for ClinicalEpisodeId.
/// </summary>
internal sealed class ClinicalEpisodeIdConverter : ValueConverter<ClinicalEpisodeId, string>
{
    /// <summary>
    /// Writes the ToString text of the id's Value; changing this format could leave older stored
    /// strings that Parse no longer reads.
    /// </summary>
    public override string ConvertToProvider(ClinicalEpisodeId model) => model.Value.ToString();
    /// <summary>
    /// Hands the stored text unchecked to ClinicalEpisodeId.Parse, which must accept what
    /// ConvertToProvider writes.
    /// </summary>
    public override ClinicalEpisodeId ConvertFromProvider(string provider) => ClinicalEpisodeId.Parse(provider);
}
