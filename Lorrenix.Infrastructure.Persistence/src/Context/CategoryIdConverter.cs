/*
 * Converts CategoryId values to strings and back so they can be persisted as text; a stored id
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
using Lorrenix.Domain.Catalog;

namespace Lorrenix.Infrastructure.Persistence.Context;

/// <summary>
/// Comparable value converter implementation for CategoryId.
/// </summary>
internal sealed class CategoryIdConverter : ValueConverter<CategoryId, string>
{
    /// <summary>
    /// Writes the ToString text of the id's Value; changing this format could leave older stored
    /// strings that Parse no longer reads.
    /// </summary>
    public override string ConvertToProvider(CategoryId model) => model.Value.ToString();
    /// <summary>
    /// Passes the stored text straight to CategoryId.Parse, which must accept what
    /// ConvertToProvider writes.
    /// </summary>
    public override CategoryId ConvertFromProvider(string provider) => CategoryId.Parse(provider);
}
