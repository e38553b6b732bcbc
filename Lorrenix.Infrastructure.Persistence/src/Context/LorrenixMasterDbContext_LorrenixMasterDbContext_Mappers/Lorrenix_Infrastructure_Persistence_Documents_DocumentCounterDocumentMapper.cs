/*
 * Stores DocumentCounterDocument as BSON: two int fields, "year" and "lastnumber", and a nullable
 * string, "documenttype". The ints are always written as Int32 values. On read, they are collected
 * into nullable locals, so a missing key can be told apart until the object is built, where it
 * collapses to 0.
 */
using System;
using System.Collections.Generic;
using BLite.Bson;
using BLite.Core.Metadata;
using BLite.Core.GDPR;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixMasterDbContext_LorrenixMasterDbContext_Mappers;

public class Lorrenix_Infrastructure_Persistence_Documents_DocumentCounterDocumentMapper
{
    public static IReadOnlyList<PersonalDataField> PersonalDataFields { get; } = Array.Empty<PersonalDataField>();

    public static string? PersonalDataTimestampField { get; } = null;

    public void SerializeFields(DocumentCounterDocument entity, ref BsonSpanWriter writer)
    {
        // Year is a non-nullable int, so this element is written unconditionally, unlike the
        // string fields.
        writer.WriteInt32("year", entity.Year);

        if (entity.DocumentType is not null) writer.WriteString("documenttype", entity.DocumentType);
        else writer.WriteNull("documenttype");

        writer.WriteInt32("lastnumber", entity.LastNumber);
    }

    public int Serialize(DocumentCounterDocument entity, BsonSpanWriter writer)
    {
        var sizePos = writer.BeginDocument();

        writer.WriteInt32("year", entity.Year);

        if (entity.DocumentType is not null) writer.WriteString("documenttype", entity.DocumentType);
        else writer.WriteNull("documenttype");

        writer.WriteInt32("lastnumber", entity.LastNumber);

        writer.EndDocument(sizePos);
        return writer.Position;
    }

    public DocumentCounterDocument Deserialize(ref BsonSpanReader reader)
    {
        // These locals start as null, so a key absent from the document is still null when the
        // loop ends.
        int? _year = default!;
        string? _documentType = null;
        int? _lastNumber = default!;
        var _bsonSize = reader.ReadDocumentSize();
        var _end = reader.Position + _bsonSize - 4;

        while (reader.Position < _end)
        {
            var _bsonType = reader.ReadBsonType();
            if (_bsonType == BsonType.EndOfDocument) break;

            var _name = reader.ReadElementHeader();
            switch (_name)
            {
                case "year":
                    // The element's type is passed along, so the reader is told how the stored
                    // value was encoded before it yields an int.
                    _year = reader.ReadInt32Coerced(_bsonType);
                    break;
                case "documenttype":
                    if (_bsonType == BsonType.Null) { _documentType = null; break; }
                    _documentType = reader.ReadString();
                    break;
                case "lastnumber":
                    _lastNumber = reader.ReadInt32Coerced(_bsonType);
                    break;
                default:
                    reader.SkipValue(_bsonType);
                    break;
            }
        }

        // A missing "year" gives 0 through GetValueOrDefault. A document holding only
        // "documenttype" comes back with Year 0 and LastNumber 0.
        var result = new DocumentCounterDocument
        {
            Year = _year.GetValueOrDefault(),
        };

        result.DocumentType = _documentType is null ? null : _documentType;
        // Same defaulting as Year: an absent "lastnumber" becomes 0, not an error.
        result.LastNumber = _lastNumber.GetValueOrDefault();
        return result;
    }
}
