/*
 * Converts a ProductId to and from a BSON document that holds a single Guid element named "value".
 * SerializeFields writes just that element for embedding in a document a caller has opened, and
 * Serialize adds the document's own length frame around it. Deserialize looks elements up by name,
 * so their stored order is irrelevant, and it passes over any element it does not know.
 */
using System;
using System.Buffers;
using BLite.Bson;
using System.Collections.Generic;
using BLite.Core.Storage;
using BLite.Core.PageManagement;
using BLite.Core.Storage.Internal;
using BLite.Core.Collections.Internal;
using BLite.Core.Indexing;
using BLite.Core.Storage.ChangeTracking;
using BLite.Core.CodeGen;
using System.Linq.Expressions;
using BLite.Core.Collections;
using System.Runtime.CompilerServices;
using Lorrenix.Domain.Catalog;

namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers;

/// <summary>
/// Source-generated serialization code for Lorrenix_Domain_Catalog_ProductId.
/// No reflection at runtime.
/// </summary>
public class Lorrenix_Domain_Catalog_ProductIdMapper
{
    /// <summary>
    /// An empty list: this id marks no element as personal data, and the shared Array.Empty
    /// instance avoids an allocation per access.
    /// </summary>
    public static IReadOnlyList<BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; }
        = global::System.Array.Empty<BLite.Core.GDPR.PersonalDataField>();


    /// <summary>
    /// No element is designated as the personal-data timestamp for this type.
    /// </summary>
    public static string? PersonalDataTimestampField { get; }
        = null;


    // Setter for Lorrenix.Domain.Catalog.ProductId.Value via UnsafeAccessor (no reflection at runtime)
    [UnsafeAccessor(UnsafeAccessorKind.Method, Name = "set_Value")]
    extern static void __UnsafeSetter_Value(Lorrenix.Domain.Catalog.ProductId obj, Guid value);

    public void SerializeFields(Lorrenix.Domain.Catalog.ProductId entity, ref BsonSpanWriter writer)
    {
        writer.WriteGuid("value", entity.Value);
    }

    public int Serialize(Lorrenix.Domain.Catalog.ProductId entity, BsonSpanWriter writer)
    {
        // The position returned here is where EndDocument later back-fills the document length,
        // once the content is known.
        var sizePos = writer.BeginDocument();
        writer.WriteGuid("value", entity.Value);
        writer.EndDocument(sizePos);
        // Bytes written by this writer so far; this is the document size only if nothing was
        // written before BeginDocument.
        return writer.Position;
    }

    public Lorrenix.Domain.Catalog.ProductId Deserialize(ref BsonSpanReader reader)
    {
        Guid? _value = default;
        var size = reader.ReadDocumentSize();
        // The size prefix includes its own four bytes, which are already consumed: a 21-byte
        // document at offset 0 puts the reader at 4, so endPos = 4 + 21 - 4 = 21.
        var endPos = reader.Position + size - 4;
        while (reader.Position < endPos)
        {
            var bsonType = reader.ReadBsonType();
            if (bsonType == BsonType.EndOfDocument) break;
            var name = reader.ReadElementHeader();
            switch (name)
            {
                case "value":
                    _value = reader.ReadGuid();
                    break;
                default:
                    // Unrecognised names are stepped over using their type, so the scan stays
                    // aligned on element boundaries.
                    reader.SkipValue(bsonType);
                    break;
            }
        }
        // If "value" was never found, the id is built from Guid.Empty; a repeated "value" keeps
        // the last occurrence.
        return new Lorrenix.Domain.Catalog.ProductId(_value.GetValueOrDefault());
    }
}
