/*
 * Converts AuditEntryId values to strings and back so they can be persisted as text; a stored id
 * survives a round trip only if both directions agree on one format.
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
using Lorrenix.Domain.Privacy.Audit;

namespace Lorrenix.Infrastructure.Persistence.Context;

/// <summary>
/// Comparable value converter implementation for AuditEntryId.
/// </summary>
internal sealed class AuditEntryIdConverter : ValueConverter<AuditEntryId, string>
{
    /// <summary>
    /// Writes the ToString text of the id's Value; changing this format could leave older stored
    /// strings that Parse no longer reads.
    /// </summary>
    public override string ConvertToProvider(AuditEntryId model) => model.Value.ToString();
    /// <summary>
    /// Hands the stored text unchecked to AuditEntryId.Parse, which must accept what
    /// ConvertToProvider writes.
    /// </summary>
    public override AuditEntryId ConvertFromProvider(string provider) => AuditEntryId.Parse(provider);
}
