/*
 * Converts a PurchaseInvoiceId to and from BSON, storing its Ulid not as a scalar but as an
 * embedded document named "value" whose contents System_UlidMapper writes and reads. Serialize
 * opens the outer document, opens the nested one, lets the Ulid mapper fill it, then closes both,
 * innermost first. SerializeFields does the same without the outer frame, for use inside a parent
 * document. Deserialize scans the outer elements by name and hands the "value" sub-document to a
 * Ulid mapper.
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
using Lorrenix.Domain.PurchaseInvoices;

namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers;

/// <summary>
/// Source-generated serialization code for Lorrenix_Domain_PurchaseInvoices_PurchaseInvoiceId.
/// No reflection at runtime.
/// </summary>
public class Lorrenix_Domain_PurchaseInvoices_PurchaseInvoiceIdMapper
{
    /// <summary>
    /// Empty, so no element of this id is marked as personal data; the empty array is shared.
    /// </summary>
    public static IReadOnlyList<BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; }
        = global::System.Array.Empty<BLite.Core.GDPR.PersonalDataField>();


    /// <summary>
    /// No personal-data timestamp element for this type.
    /// </summary>
    public static string? PersonalDataTimestampField { get; }
        = null;


    // Setter for Lorrenix.Domain.PurchaseInvoices.PurchaseInvoiceId.Value via UnsafeAccessor (no reflection at runtime)
    [UnsafeAccessor(UnsafeAccessorKind.Method, Name = "set_Value")]
    extern static void __UnsafeSetter_Value(Lorrenix.Domain.PurchaseInvoices.PurchaseInvoiceId obj, Ulid value);

    public void SerializeFields(Lorrenix.Domain.PurchaseInvoices.PurchaseInvoiceId entity, ref BsonSpanWriter writer)
    {
        // Opens a named sub-document; the Ulid mapper's SerializeFields writes bare elements, so
        // this frame and the EndDocument below give them their own length prefix.
        var nestedPos = writer.BeginDocument("value");
        var nestedMapper = new System_UlidMapper();
        nestedMapper.SerializeFields(entity.Value, ref writer);
        writer.EndDocument(nestedPos);
    }

    public int Serialize(Lorrenix.Domain.PurchaseInvoices.PurchaseInvoiceId entity, BsonSpanWriter writer)
    {
        var sizePos = writer.BeginDocument();
        var nestedPos = writer.BeginDocument("value");
        var nestedMapper = new System_UlidMapper();
        nestedMapper.SerializeFields(entity.Value, ref writer);
        // Closing order matters: the nested document ends first and the outer one last, so that
        // each back-filled length covers exactly its own bytes.
        writer.EndDocument(nestedPos);
        writer.EndDocument(sizePos);
        // Writer position after both documents are closed, equal to the outer document's size only
        // if writing began at zero.
        return writer.Position;
    }

    public Lorrenix.Domain.PurchaseInvoices.PurchaseInvoiceId Deserialize(ref BsonSpanReader reader)
    {
        Ulid? _value = default;
        var size = reader.ReadDocumentSize();
        // The outer length includes its own four bytes, already read: size 40 at offset 0 leaves
        // the reader at 4, so endPos = 4 + 40 - 4 = 40.
        var endPos = reader.Position + size - 4;
        while (reader.Position < endPos)
        {
            var bsonType = reader.ReadBsonType();
            if (bsonType == BsonType.EndOfDocument) break;
            var name = reader.ReadElementHeader();
            switch (name)
            {
                case "value":
                    // A BSON null carries no payload bytes, so nothing is read and _value stays
                    // empty.
                    if (bsonType == BsonType.Null) {
                        _value = default;
                    } else {
                        var mapper = new System_UlidMapper();
                        // The Ulid mapper is given the reader at the embedded document's start and
                        // returns the Ulid rebuilt from it.
                        _value = mapper.Deserialize(ref reader);
                    }
                    break;
                default:
                    // Elements other than "value" are skipped by type, leaving the reader on the
                    // next element.
                    reader.SkipValue(bsonType);
                    break;
            }
        }
        // A missing or null "value" produces an id holding default(Ulid).
        return new Lorrenix.Domain.PurchaseInvoices.PurchaseInvoiceId(_value.GetValueOrDefault());
    }
}
