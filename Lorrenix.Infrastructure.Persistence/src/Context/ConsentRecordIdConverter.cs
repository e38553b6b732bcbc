/*
 * Converts ConsentRecordId values to strings and back so they can be persisted as text; a stored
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
using Lorrenix.Domain.Privacy.Consents;

namespace Lorrenix.Infrastructure.Persistence.Context;

/// <summary>
/// Comparable value converter implementation for ConsentRecordId.
/// </summary>
internal sealed class ConsentRecordIdConverter : ValueConverter<ConsentRecordId, string>
{
    /// <summary>
    /// Writes the ToString text of the id's Value; changing this format could leave older stored
    /// strings that Parse no longer reads.
    /// </summary>
    public override string ConvertToProvider(ConsentRecordId model) => model.Value.ToString();
    /// <summary>
    /// Passes the stored text straight to ConsentRecordId.Parse, which must accept exactly what
    /// ConvertToProvider writes.
    /// </summary>
    public override ConsentRecordId ConvertFromProvider(string provider) => ConsentRecordId.Parse(provider);
}
