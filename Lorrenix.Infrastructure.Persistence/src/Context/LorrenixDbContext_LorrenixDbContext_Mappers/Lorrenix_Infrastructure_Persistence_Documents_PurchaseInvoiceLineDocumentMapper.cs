/*
 * Maps a purchase-invoice line between its document class and a flat BSON document of nine
 * elements keyed by lower-cased property names. Serialize and SerializeFields emit the same
 * elements in the same order, the first inside its own length-prefixed frame and the second into a
 * document a caller has opened. Strings and the nullable discount are written as explicit BSON
 * nulls rather than omitted. Deserialize collects values into nullable locals while scanning by
 * name, then builds the object once at the end, filling absent numbers with zero.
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
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers;

/// <summary>
/// Source-generated serialization code for Lorrenix_Infrastructure_Persistence_Documents_PurchaseInvoiceLineDocument.
/// No reflection at runtime.
/// </summary>
public class Lorrenix_Infrastructure_Persistence_Documents_PurchaseInvoiceLineDocumentMapper
{
    /// <summary>
    /// Empty: no element of a line document is declared as personal data.
    /// </summary>
    public static IReadOnlyList<BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; }
        = global::System.Array.Empty<BLite.Core.GDPR.PersonalDataField>();


    /// <summary>
    /// Null: no element is named as the personal-data timestamp.
    /// </summary>
    public static string? PersonalDataTimestampField { get; }
        = null;


    public void SerializeFields(Lorrenix.Infrastructure.Persistence.Documents.PurchaseInvoiceLineDocument entity, ref BsonSpanWriter writer)
    {
        // Keys are lower-cased property names that Deserialize matches exactly; renaming one on
        // this side alone makes the reader skip the stored value and default the property.
        writer.WriteInt32("linenumber", entity.LineNumber);
        
        // A null Description is stored as a BSON null element rather than dropped; every string
        // below follows the same rule, so each key is always present.
        if (entity.Description != null)
            writer.WriteString("description", entity.Description);
        else
            writer.WriteNull("description");
        
        // Quantity, UnitPrice and VatRate are stored as BSON Decimal128 and are never written as
        // null.
        writer.WriteDecimal128("quantity", entity.Quantity);
        
        if (entity.UnitOfMeasure != null)
            writer.WriteString("unitofmeasure", entity.UnitOfMeasure);
        else
            writer.WriteNull("unitofmeasure");
        
        writer.WriteDecimal128("unitprice", entity.UnitPrice);
        
        if (entity.Currency != null)
            writer.WriteString("currency", entity.Currency);
        else
            writer.WriteNull("currency");
        
        writer.WriteDecimal128("vatrate", entity.VatRate);
        
        if (entity.VatNature != null)
            writer.WriteString("vatnature", entity.VatNature);
        else
            writer.WriteNull("vatnature");
        
        // DiscountPercent is the only nullable number: HasValue chooses between a Decimal128
        // element and a BSON null.
        if (entity.DiscountPercent.HasValue)
            writer.WriteDecimal128("discountpercent", entity.DiscountPercent.Value);
        else
            writer.WriteNull("discountpercent");
    }

    public int Serialize(Lorrenix.Infrastructure.Persistence.Documents.PurchaseInvoiceLineDocument entity, BsonSpanWriter writer)
    {
        // The length placeholder recorded here is filled in by EndDocument after the last element
        // is written.
        var sizePos = writer.BeginDocument();
        writer.WriteInt32("linenumber", entity.LineNumber);
        
        if (entity.Description != null)
            writer.WriteString("description", entity.Description);
        else
            writer.WriteNull("description");
        
        writer.WriteDecimal128("quantity", entity.Quantity);
        
        if (entity.UnitOfMeasure != null)
            writer.WriteString("unitofmeasure", entity.UnitOfMeasure);
        else
            writer.WriteNull("unitofmeasure");
        
        writer.WriteDecimal128("unitprice", entity.UnitPrice);
        
        if (entity.Currency != null)
            writer.WriteString("currency", entity.Currency);
        else
            writer.WriteNull("currency");
        
        writer.WriteDecimal128("vatrate", entity.VatRate);
        
        if (entity.VatNature != null)
            writer.WriteString("vatnature", entity.VatNature);
        else
            writer.WriteNull("vatnature");
        
        if (entity.DiscountPercent.HasValue)
            writer.WriteDecimal128("discountpercent", entity.DiscountPercent.Value);
        else
            writer.WriteNull("discountpercent");
        writer.EndDocument(sizePos);
        // Writer position after closing; this equals the document size only if the writer started
        // at zero.
        return writer.Position;
    }

    public Lorrenix.Infrastructure.Persistence.Documents.PurchaseInvoiceLineDocument Deserialize(ref BsonSpanReader reader)
    {
        // Number locals start at zero instead of null, so an absent element reads back as 0, the
        // same as a stored zero.
        int? _linenumber = 0;
        string? _description = default;
        decimal? _quantity = 0m;
        string? _unitofmeasure = default;
        decimal? _unitprice = 0m;
        string? _currency = default;
        decimal? _vatrate = 0m;
        string? _vatnature = default;
        // Starts null, so a discount that is absent or stored as null stays null on the built
        // object.
        decimal? _discountpercent = default;

        var size = reader.ReadDocumentSize();
        // The length includes its own four bytes, already read: size 200 at offset 10 leaves the
        // reader at 14, so endPos = 14 + 200 - 4 = 210.
        var endPos = reader.Position + size - 4;
        while (reader.Position < endPos)
        {
            var bsonType = reader.ReadBsonType();
            if (bsonType == BsonType.EndOfDocument)
                break;

            var name = reader.ReadElementHeader();
            switch (name)
            {
                case "linenumber":
                    // This is the only read given the element's BSON type; the decimal reads below
                    // call ReadDecimal128 without consulting bsonType.
                    _linenumber = reader.ReadInt32Coerced(bsonType);
                    break;
                case "description":
                    // The type check comes first because a BSON null has no payload; calling
                    // ReadString on it would consume bytes belonging to the next element.
                    _description = bsonType == BsonType.Null ? null 
                            : reader.ReadString();
                    break;
                case "quantity":
                    _quantity = reader.ReadDecimal128();
                    break;
                case "unitofmeasure":
                    _unitofmeasure = bsonType == BsonType.Null ? null 
                            : reader.ReadString();
                    break;
                case "unitprice":
                    _unitprice = reader.ReadDecimal128();
                    break;
                case "currency":
                    _currency = bsonType == BsonType.Null ? null 
                            : reader.ReadString();
                    break;
                case "vatrate":
                    _vatrate = reader.ReadDecimal128();
                    break;
                case "vatnature":
                    _vatnature = bsonType == BsonType.Null ? null 
                            : reader.ReadString();
                    break;
                case "discountpercent":
                    // A null discount is detected by type before any bytes are read, just as with
                    // the string elements.
                    _discountpercent = bsonType == BsonType.Null ? null : reader.ReadDecimal128();
                    break;
                default:
                    // Unknown keys are skipped by type so the scan stays aligned.
                    reader.SkipValue(bsonType);
                    break;
            }
        }
        // The null-forgiving operators only silence the compiler: a string that was stored as null
        // or is absent reaches the object as null.
        return new Lorrenix.Infrastructure.Persistence.Documents.PurchaseInvoiceLineDocument
        {
            LineNumber = _linenumber.GetValueOrDefault(),
            Description = _description!,
            Quantity = _quantity.GetValueOrDefault(),
            UnitOfMeasure = _unitofmeasure!,
            UnitPrice = _unitprice.GetValueOrDefault(),
            Currency = _currency!,
            VatRate = _vatrate.GetValueOrDefault(),
            VatNature = _vatnature!,
            DiscountPercent = _discountpercent, // Nullable
        };
    }
}
