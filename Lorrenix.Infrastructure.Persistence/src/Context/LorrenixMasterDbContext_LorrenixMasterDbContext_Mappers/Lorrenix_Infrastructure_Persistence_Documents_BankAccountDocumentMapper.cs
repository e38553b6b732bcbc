/*
 * Converts BankAccountDocument to and from BSON, with four nullable strings stored under the
 * lowercase keys "iban", "bankname", "accountholder" and "bic". Serialize opens and closes its own
 * document around the fields. SerializeFields writes the same fields into a document the caller
 * has already opened. Deserialize walks one document's elements and rebuilds the object. A null
 * property is written as an explicit BSON null rather than left out, so every document written
 * here carries all four keys.
 */
using System;
using System.Collections.Generic;
using BLite.Bson;
using BLite.Core.Metadata;
using BLite.Core.GDPR;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixMasterDbContext_LorrenixMasterDbContext_Mappers;

public class Lorrenix_Infrastructure_Persistence_Documents_BankAccountDocumentMapper
{
    /// <summary>
    /// The list is empty, so no field of this document is flagged as personal data.
    /// </summary>
    public static IReadOnlyList<PersonalDataField> PersonalDataFields { get; } = Array.Empty<PersonalDataField>();

    public static string? PersonalDataTimestampField { get; } = null;

    /// <summary>
    /// Writes only the elements, with no size prefix or terminator, so the caller must open and
    /// close the surrounding document itself.
    /// </summary>
    public void SerializeFields(BankAccountDocument entity, ref BsonSpanWriter writer)
    {
        if (entity.Iban is not null) writer.WriteString("iban", entity.Iban);
        else writer.WriteNull("iban");

        if (entity.BankName is not null) writer.WriteString("bankname", entity.BankName);
        else writer.WriteNull("bankname");

        if (entity.AccountHolder is not null) writer.WriteString("accountholder", entity.AccountHolder);
        else writer.WriteNull("accountholder");

        if (entity.Bic is not null) writer.WriteString("bic", entity.Bic);
        else writer.WriteNull("bic");
    }

    public int Serialize(BankAccountDocument entity, BsonSpanWriter writer)
    {
        // The position returned here must be handed back to EndDocument, which closes the document
        // this call opened.
        var sizePos = writer.BeginDocument();

        if (entity.Iban is not null) writer.WriteString("iban", entity.Iban);
        else writer.WriteNull("iban");

        if (entity.BankName is not null) writer.WriteString("bankname", entity.BankName);
        else writer.WriteNull("bankname");

        if (entity.AccountHolder is not null) writer.WriteString("accountholder", entity.AccountHolder);
        else writer.WriteNull("accountholder");

        if (entity.Bic is not null) writer.WriteString("bic", entity.Bic);
        else writer.WriteNull("bic");

        writer.EndDocument(sizePos);
        // Returns the writer's position after the document is closed, not a count of fields.
        return writer.Position;
    }

    public BankAccountDocument Deserialize(ref BsonSpanReader reader)
    {
        string? _iban = null;
        string? _bankName = null;
        string? _accountHolder = null;
        string? _bic = null;
        // A BSON size counts its own four-byte prefix, which has already been read. For a 30-byte
        // document whose prefix starts at 100, the reader sits at 104, so the end is 104 + 30 - 4
        // = 130.
        var _bsonSize = reader.ReadDocumentSize();
        var _end = reader.Position + _bsonSize - 4;

        while (reader.Position < _end)
        {
            var _bsonType = reader.ReadBsonType();
            if (_bsonType == BsonType.EndOfDocument) break;

            // The switch matches keys case-sensitively, so "IBAN" would go to the default branch
            // and be skipped.
            var _name = reader.ReadElementHeader();
            switch (_name)
            {
                case "iban":
                    // A null element has no value bytes, so nothing is read here. A key that is
                    // missing entirely also leaves the field null.
                    if (_bsonType == BsonType.Null) { _iban = null; break; }
                    _iban = reader.ReadString();
                    break;
                case "bankname":
                    if (_bsonType == BsonType.Null) { _bankName = null; break; }
                    _bankName = reader.ReadString();
                    break;
                case "accountholder":
                    if (_bsonType == BsonType.Null) { _accountHolder = null; break; }
                    _accountHolder = reader.ReadString();
                    break;
                case "bic":
                    if (_bsonType == BsonType.Null) { _bic = null; break; }
                    _bic = reader.ReadString();
                    break;
                default:
                    // Unknown keys are skipped by their type, so the loop stays aligned on the
                    // next element.
                    reader.SkipValue(_bsonType);
                    break;
            }
        }

        var result = new BankAccountDocument
        {
        };

        result.Iban = _iban is null ? null : _iban;
        result.BankName = _bankName;
        result.AccountHolder = _accountHolder;
        result.Bic = _bic;
        return result;
    }
}
