/*
 * Converts CustomerDocument entities to and from BSON for the "customerdocuments" collection, as a
 * BLite DocumentMapperBase keyed by CustomerId. Serialize writes one complete top-level document.
 * SerializeFields writes the same fields into a document that a caller has already opened. Both
 * hand the person name, birth info, each address and each contact to their own mappers, which
 * write through the same writer. Deserialize reads elements by name until the document ends,
 * holding values in locals and building the entity only at the end. CustomerIdConverter turns the
 * id into a string for the stored _id and for index keys, and turns it back.
 */
using BLite.Bson;
using BLite.Core.Collections;
using BLite.Core.GDPR;
using BLite.Core.Indexing;
using BLite.Core.Metadata;
using BLite.Core.Query;
using BLite.Core.Query.Analysis;
using BLite.Core.Query.Optimization;
using BLite.Core.Query.Planning;
using BLite.Core.Storage;
using BLite.Core.Text;
using BLite.Core.Transactions;
using Microsoft.Extensions.DependencyInjection;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Customers.ValueObjects;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Persistence.Documents;
using Synaptrix.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Channels;
using ProductIdConverter = Lorrenix.Infrastructure.Persistence.Context.ProductIdConverter;

namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers
{
    /// <summary>
    /// The GDPR metadata in this class is static, so it can be read without an instance.
    /// </summary>
    public class Lorrenix_Infrastructure_Persistence_Documents_CustomerDocumentMapper : DocumentMapperBase<CustomerId, CustomerDocument>
    {
        /// <summary>
        /// The one converter instance serves writing, reading and both index-key methods, so the
        /// stored _id and the index key always have the same string form.
        /// </summary>
        private readonly CustomerIdConverter _idConverter = new CustomerIdConverter();
        /// <summary>
        /// Must stay equal to CollectionNameStatic below, or code that uses the static name and
        /// code that uses the instance name would address different collections.
        /// </summary>
        public override string CollectionName => "customerdocuments";
        
        /// <summary>
        /// Writes only the elements, with no size prefix or terminator, so the caller must open a
        /// document first and close it afterwards. This class does the same with its own nested
        /// mappers. The field list and order repeat Serialize exactly, so a field added to one must
        /// also be added to the other.
        /// </summary>
        public void SerializeFields(CustomerDocument entity, ref BsonSpanWriter writer)
        {
            writer.WriteString("_id", _idConverter.ConvertToProvider(entity.Id));
            // Null strings are written as an explicit BSON null, not left out, so every key is
            // always present. Deserialize checks for the Null type before it reads a value.
            if (entity.Type != null) {
                writer.WriteString("type", entity.Type);
            } else {
                writer.WriteNull("type");
            }
            // CreatedAt and both booleans are value types and are always written, which is why
            // Deserialize reads them without a null check.
            writer.WriteDateTime("createdat", entity.CreatedAt);
            if (entity.PersonName != null) {
                // BeginDocument returns a marker that EndDocument later uses to close the
                // sub-document. The child mapper gets the writer by ref, so its writes advance
                // this same writer between the two calls.
                var personNameMarker = writer.BeginDocument("personname");
                var personNameDocumentMapper = new Lorrenix_Infrastructure_Persistence_Documents_PersonNameDocumentMapper();
                personNameDocumentMapper.SerializeFields(entity.PersonName, ref writer);
                writer.EndDocument(personNameMarker);
            } else {
                writer.WriteNull("personname");
            }
            if (entity.BirthInfo != null) {
                var birthInfoMarker = writer.BeginDocument("birthinfo");
                var birthInfoDocumentMapper = new Lorrenix_Infrastructure_Persistence_Documents_BirthInfoDocumentMapper();
                birthInfoDocumentMapper.SerializeFields(entity.BirthInfo, ref writer);
                writer.EndDocument(birthInfoMarker);
            } else {
                writer.WriteNull("birthinfo");
            }
            if (entity.CompanyName != null) {
                writer.WriteString("companyname", entity.CompanyName);
            } else {
                writer.WriteNull("companyname");
            }
            if (entity.FiscalCode != null) {
                writer.WriteString("fiscalcode", entity.FiscalCode);
            } else {
                writer.WriteNull("fiscalcode");
            }
            if (entity.VatNumber != null) {
                writer.WriteString("vatnumber", entity.VatNumber);
            } else {
                writer.WriteNull("vatnumber");
            }
            writer.WriteBoolean("issupplier", entity.IsSupplier);
            writer.WriteBoolean("ispseudonymized", entity.IsPseudonymized);
            if (entity.SdiCode != null) {
                writer.WriteString("sdicode", entity.SdiCode);
            } else {
                writer.WriteNull("sdicode");
            }
            if (entity.PecAddress != null) {
                writer.WriteString("pecaddress", entity.PecAddress);
            } else {
                writer.WriteNull("pecaddress");
            }
            // Addresses is enumerated with no null check, so it must be non-null. An empty
            // collection still writes an empty "addresses" array.
            var addressesMarker = writer.BeginArray("addresses");
            var addressesIndex = 0;
            foreach (var addressesElement in entity.Addresses) {
                var addressesElementDocumentMapper = new Lorrenix_Infrastructure_Persistence_Documents_AddressDocumentMapper();
                // BSON arrays are documents whose keys are the decimal indexes. The counter
                // supplies that key, so the third address is stored under "2".
                var addressesElementMarker = writer.BeginArrayDocument(addressesIndex);
                addressesElementDocumentMapper.SerializeFields(addressesElement, ref writer);
                writer.EndDocument(addressesElementMarker);
                addressesIndex++;
            }
            writer.EndArray(addressesMarker);
            var contactsMarker = writer.BeginArray("contacts");
            var contactsIndex = 0;
            foreach (var contactsElement in entity.Contacts) {
                var contactsElementDocumentMapper = new Lorrenix_Infrastructure_Persistence_Documents_ContactDocumentMapper();
                var contactsElementMarker = writer.BeginArrayDocument(contactsIndex);
                contactsElementDocumentMapper.SerializeFields(contactsElement, ref writer);
                writer.EndDocument(contactsElementMarker);
                contactsIndex++;
            }
            writer.EndArray(contactsMarker);
            // Unlike the two collections above, Embedding is null-checked: null becomes a BSON
            // null, otherwise an array of doubles.
            if (entity.Embedding != null) {
                var embeddingMarker = writer.BeginArray("embedding");
                // The counter supplies each element's array key. For example, three values are
                // written under "0", "1" and "2".
                var embeddingString = 0;
                foreach (var embeddingElement in entity.Embedding) {
                    // Each float element is widened to a double. Widening is exact, so the cast
                    // back to float in Deserialize gives back the same value.
                    writer.WriteArrayDouble(embeddingString, embeddingElement);
                    embeddingString++;
                }
                writer.EndArray(embeddingMarker);
            } else {
                writer.WriteNull("embedding");
            }
        }
        
        /// <summary>
        /// Writes the whole top-level document by repeating the field writes inline instead of
        /// calling SerializeFields, then closes it with the marker from BeginDocumentWithOffsets.
        /// The writer's position after closing is returned.
        /// </summary>
        public override int Serialize(CustomerDocument entity, BsonSpanWriter writer)
        {
            var sizeMarker = writer.BeginDocumentWithOffsets(15);
            writer.WriteString("_id", _idConverter.ConvertToProvider(entity.Id));
            if (entity.Type != null) {
                writer.WriteString("type", entity.Type);
            } else {
                writer.WriteNull("type");
            }
            writer.WriteDateTime("createdat", entity.CreatedAt);
            if (entity.PersonName != null) {
                var personNameMarker = writer.BeginDocument("personname");
                var personNameDocumentMapper = new Lorrenix_Infrastructure_Persistence_Documents_PersonNameDocumentMapper();
                personNameDocumentMapper.SerializeFields(entity.PersonName, ref writer);
                writer.EndDocument(personNameMarker);
            } else {
                writer.WriteNull("personname");
            }
            if (entity.BirthInfo != null) {
                var birthInfoMarker = writer.BeginDocument("birthinfo");
                var birthInfoDocumentMapper = new Lorrenix_Infrastructure_Persistence_Documents_BirthInfoDocumentMapper();
                birthInfoDocumentMapper.SerializeFields(entity.BirthInfo, ref writer);
                writer.EndDocument(birthInfoMarker);
            } else {
                writer.WriteNull("birthinfo");
            }
            if (entity.CompanyName != null) {
                writer.WriteString("companyname", entity.CompanyName);
            } else {
                writer.WriteNull("companyname");
            }
            if (entity.FiscalCode != null) {
                writer.WriteString("fiscalcode", entity.FiscalCode);
            } else {
                writer.WriteNull("fiscalcode");
            }
            if (entity.VatNumber != null) {
                writer.WriteString("vatnumber", entity.VatNumber);
            } else {
                writer.WriteNull("vatnumber");
            }
            writer.WriteBoolean("issupplier", entity.IsSupplier);
            writer.WriteBoolean("ispseudonymized", entity.IsPseudonymized);
            if (entity.SdiCode != null) {
                writer.WriteString("sdicode", entity.SdiCode);
            } else {
                writer.WriteNull("sdicode");
            }
            if (entity.PecAddress != null) {
                writer.WriteString("pecaddress", entity.PecAddress);
            } else {
                writer.WriteNull("pecaddress");
            }
            var addressesMarker = writer.BeginArray("addresses");
            var addressesIndex = 0;
            foreach (var addressesElement in entity.Addresses) {
                var addressesElementDocumentMapper = new Lorrenix_Infrastructure_Persistence_Documents_AddressDocumentMapper();
                var addressesElementMarker = writer.BeginArrayDocument(addressesIndex);
                addressesElementDocumentMapper.SerializeFields(addressesElement, ref writer);
                writer.EndDocument(addressesElementMarker);
                addressesIndex++;
            }
            writer.EndArray(addressesMarker);
            var contactsMarker = writer.BeginArray("contacts");
            var contactsIndex = 0;
            foreach (var contactsElement in entity.Contacts) {
                var contactsElementDocumentMapper = new Lorrenix_Infrastructure_Persistence_Documents_ContactDocumentMapper();
                var contactsElementMarker = writer.BeginArrayDocument(contactsIndex);
                contactsElementDocumentMapper.SerializeFields(contactsElement, ref writer);
                writer.EndDocument(contactsElementMarker);
                contactsIndex++;
            }
            writer.EndArray(contactsMarker);
            if (entity.Embedding != null) {
                var embeddingMarker = writer.BeginArray("embedding");
                var embeddingString = 0;
                foreach (var embeddingElement in entity.Embedding) {
                    writer.WriteArrayDouble(embeddingString, embeddingElement);
                    embeddingString++;
                }
                writer.EndArray(embeddingMarker);
            } else {
                writer.WriteNull("embedding");
            }
            // Closes the top-level document. Position is read only after this, so the returned
            // value includes the closing bytes.
            writer.EndDocument(sizeMarker);
            return writer.Position;
        }
        /// <summary>
        /// Reads one document from the reader's current position and moves the reader past it.
        /// Nested mappers get the same reader by ref, so after each call the reader sits just past
        /// that sub-document.
        /// </summary>
        public CustomerDocument Deserialize(ref BsonSpanReader reader)
        {
            // Every field starts as null. A field missing from the stored document keeps its
            // initial value until the entity is built below.
            CustomerId? _id = null;
            string? type = null;
            DateTime? createdat = null;
            Lorrenix.Infrastructure.Persistence.Documents.PersonNameDocument? personname = null;
            Lorrenix.Infrastructure.Persistence.Documents.BirthInfoDocument? birthinfo = null;
            string? companyname = null;
            string? fiscalcode = null;
            string? vatnumber = null;
            bool? issupplier = null;
            bool? ispseudonymized = null;
            string? sdicode = null;
            string? pecaddress = null;
            // The three lists start empty, not null, so a missing "addresses", "contacts" or
            // "embedding" gives an empty collection.
            System.Collections.Generic.List<Lorrenix.Infrastructure.Persistence.Documents.AddressDocument?> addresses = new System.Collections.Generic.List<Lorrenix.Infrastructure.Persistence.Documents.AddressDocument?>();
            System.Collections.Generic.List<Lorrenix.Infrastructure.Persistence.Documents.ContactDocument?> contacts = new System.Collections.Generic.List<Lorrenix.Infrastructure.Persistence.Documents.ContactDocument?>();
            System.Collections.Generic.List<float> embedding = new System.Collections.Generic.List<float>();
            // The BSON size prefix counts its own four bytes, and the reader is already past them.
            // For a 100-byte document starting at position 0, Position is 4 after this read, so
            // _end = 4 + 100 − 4 = 100.
            var _length = reader.ReadDocumentSize();
            var _end = reader.Position + _length - 4;
            while (reader.Position < _end)
            {
                var _bsonType = reader.ReadBsonType();
                // The terminator byte ends the loop even when _end has not yet been reached.
                if (_bsonType == BsonType.EndOfDocument) break;
                
                // The name follows the type byte. Dispatch is by name, so fields may arrive in any
                // order.
                var _name = reader.ReadElementHeader();
                switch (_name)
                {
                    case "_id":
                    {
                        _id = _idConverter.ConvertFromProvider(reader.ReadString());
                        break;
                    }
                    case "type":
                    {
                        // A BSON null has no value bytes, so nothing is read and the reader
                        // already sits at the next element.
                        if (_bsonType == BsonType.Null) { type = null; } else {
                            type = reader.ReadString();
                        }
                        break;
                    }
                    case "createdat":
                    {
                        // Read without checking for Null, which matches Serialize: it never writes
                        // null for this field.
                        createdat = reader.ReadDateTime();
                        break;
                    }
                    case "personname":
                    {
                        // When the value is not null, the nested mapper reads the sub-document's
                        // own size prefix and terminator.
                        if (_bsonType == BsonType.Null) { personname = null; } else {
                            var personname_docMapper = new Lorrenix_Infrastructure_Persistence_Documents_PersonNameDocumentMapper();
                            personname = personname_docMapper.Deserialize(ref reader);
                        }
                        break;
                    }
                    case "birthinfo":
                    {
                        if (_bsonType == BsonType.Null) { birthinfo = null; } else {
                            var birthinfo_docMapper = new Lorrenix_Infrastructure_Persistence_Documents_BirthInfoDocumentMapper();
                            birthinfo = birthinfo_docMapper.Deserialize(ref reader);
                        }
                        break;
                    }
                    case "companyname":
                    {
                        if (_bsonType == BsonType.Null) { companyname = null; } else {
                            companyname = reader.ReadString();
                        }
                        break;
                    }
                    case "fiscalcode":
                    {
                        if (_bsonType == BsonType.Null) { fiscalcode = null; } else {
                            fiscalcode = reader.ReadString();
                        }
                        break;
                    }
                    case "vatnumber":
                    {
                        if (_bsonType == BsonType.Null) { vatnumber = null; } else {
                            vatnumber = reader.ReadString();
                        }
                        break;
                    }
                    case "issupplier":
                    {
                        // Booleans are read directly. Null-checking them is not needed because
                        // Serialize always writes a value.
                        issupplier = reader.ReadBoolean();
                        break;
                    }
                    case "ispseudonymized":
                    {
                        ispseudonymized = reader.ReadBoolean();
                        break;
                    }
                    case "sdicode":
                    {
                        if (_bsonType == BsonType.Null) { sdicode = null; } else {
                            sdicode = reader.ReadString();
                        }
                        break;
                    }
                    case "pecaddress":
                    {
                        if (_bsonType == BsonType.Null) { pecaddress = null; } else {
                            pecaddress = reader.ReadString();
                        }
                        break;
                    }
                    case "addresses":
                    {
                        // An array is laid out like a document: a size prefix, then elements that
                        // each have a type byte, an index key and a value. The end is worked out
                        // the same way as for the top-level document.
                        var addresses_length = reader.ReadDocumentSize();
                        var addresses_end = reader.Position + addresses_length - 4;
                        while (reader.Position < addresses_end)
                        {
                            // The element's type byte is read only to find the terminator. Each
                            // element is assumed to be an embedded document, which is what
                            // Serialize writes.
                            if (reader.ReadBsonType() == BsonType.EndOfDocument) break;
                            // Index keys are skipped, so the list keeps the order the elements
                            // have in the stored array, whatever their keys are.
                            reader.SkipArrayKey();
                            var addresses_docMapper = new Lorrenix_Infrastructure_Persistence_Documents_AddressDocumentMapper();
                            // The address mapper reads the element's whole sub-document, leaving
                            // the reader at the next element's type byte.
                            Lorrenix.Infrastructure.Persistence.Documents.AddressDocument? addresses_item = addresses_docMapper.Deserialize(ref reader);
                            addresses.Add(addresses_item);
                        }
                        break;
                    }
                    case "contacts":
                    {
                        // Same array walk as for addresses, with each element handed to the
                        // contact mapper.
                        var contacts_length = reader.ReadDocumentSize();
                        var contacts_end = reader.Position + contacts_length - 4;
                        while (reader.Position < contacts_end)
                        {
                            if (reader.ReadBsonType() == BsonType.EndOfDocument) break;
                            reader.SkipArrayKey();
                            var contacts_docMapper = new Lorrenix_Infrastructure_Persistence_Documents_ContactDocumentMapper();
                            Lorrenix.Infrastructure.Persistence.Documents.ContactDocument? contacts_item = contacts_docMapper.Deserialize(ref reader);
                            contacts.Add(contacts_item);
                        }
                        break;
                    }
                    case "embedding":
                    {
                        // Inside the switch, continue goes straight to the next loop iteration,
                        // which here has the same effect as break. Because the list was created
                        // empty, a stored null embedding reads back as an empty array, not as
                        // null.
                        if (_bsonType == BsonType.Null) { continue; }
                        // A non-null embedding is an array, so it is read with the same
                        // size-prefix walk as the other arrays.
                        var embedding_length = reader.ReadDocumentSize();
                        var embedding_end = reader.Position + embedding_length - 4;
                        while (reader.Position < embedding_end)
                        {
                            var embedding_itemType = reader.ReadBsonType();
                            if (embedding_itemType == BsonType.EndOfDocument) break;
                            reader.SkipArrayKey();
                            // The element's type is passed to ReadDoubleCoerced, so the value is
                            // read according to its stored type. The double result is then
                            // narrowed to float to match Embedding.
                            float embedding_item = (float)reader.ReadDoubleCoerced(embedding_itemType);
                            embedding.Add(embedding_item);
                        }
                        break;
                    }
                    default:
                        // Unrecognised names have their values skipped according to their type, so
                        // extra fields in stored documents do not stop reading.
                        reader.SkipValue(_bsonType);
                        break;
                }
            }
            // Missing value-type fields fall back to their defaults: CreatedAt becomes
            // DateTime.MinValue, and IsSupplier and IsPseudonymized become false. If "_id" was
            // absent, Id is set to null despite the ! operator. embedding is never null at this
            // point, so Embedding is always an array.
            return new CustomerDocument {
                Id = _id!,
                Type = type,
                CreatedAt = createdat.GetValueOrDefault(),
                PersonName = personname,
                BirthInfo = birthinfo,
                CompanyName = companyname,
                FiscalCode = fiscalcode,
                VatNumber = vatnumber,
                IsSupplier = issupplier.GetValueOrDefault(),
                IsPseudonymized = ispseudonymized.GetValueOrDefault(),
                SdiCode = sdicode,
                PecAddress = pecaddress,
                Addresses = addresses!,
                Contacts = contacts!,
                Embedding = embedding?.ToArray()
            };
        }
        
        /// <summary>
        /// The base-class entry point forwards its reader to the ref overload, which does all the
        /// parsing.
        /// </summary>
        public override CustomerDocument Deserialize(BsonSpanReader reader)
        {
            return Deserialize(ref reader);
        }
        
        
        /// <summary>
        /// Reads the key straight from the entity, with no conversion.
        /// </summary>
        public override CustomerId GetId(CustomerDocument entity) => entity.Id;
        
        /// <summary>
        /// Overwrites the entity's key in place. Any later serialization writes the new id as _id.
        /// </summary>
        public override void SetId(CustomerDocument entity, CustomerId id)
        {
            entity.Id = id;
        }
        /// <summary>
        /// Builds the key from the same string that Serialize stores as _id. Index lookups
        /// therefore compare the same representation that is on disk.
        /// </summary>
        public override IndexKey ToIndexKey(CustomerId id) 
            => IndexKey.Create(_idConverter.ConvertToProvider(id));
        
        /// <summary>
        /// Reverses ToIndexKey by reading the key as a string and converting it back into a
        /// CustomerId.
        /// </summary>
        public override CustomerId FromIndexKey(IndexKey key) 
            => _idConverter.ConvertFromProvider(key.As<string>());
        
        /// <summary>
        /// The same value as CollectionName, available without creating a mapper.
        /// </summary>
        public static string CollectionNameStatic => "customerdocuments";
        
        #region GDPR Support
        
        /// <summary>
        /// Personal data fields metadata for GDPR compliance.
        /// </summary>
        public static IReadOnlyList<PersonalDataField> PersonalDataFields { get; } = new PersonalDataField[]
        {
            new PersonalDataField(
                propertyName: "CreatedAt",
                sensitivity: DataSensitivity.Confidential,
                isTimestamp: true,
                bsonFieldName: "createdat"
            ),
            new PersonalDataField(
                propertyName: "CompanyName",
                sensitivity: DataSensitivity.Confidential,
                isTimestamp: false,
                bsonFieldName: "companyname"
            ),
            new PersonalDataField(
                propertyName: "FiscalCode",
                sensitivity: DataSensitivity.Restricted,
                isTimestamp: false,
                bsonFieldName: "fiscalcode"
            ),
            new PersonalDataField(
                propertyName: "VatNumber",
                sensitivity: DataSensitivity.Restricted,
                isTimestamp: false,
                bsonFieldName: "vatnumber"
            ),
            new PersonalDataField(
                propertyName: "PecAddress",
                sensitivity: DataSensitivity.Confidential,
                isTimestamp: false,
                bsonFieldName: "pecaddress"
            ),
        };

        /// <summary>
        /// The name of the timestamp field for retention tracking.
        /// </summary>
        public static string? PersonalDataTimestampField { get; } = "CreatedAt";
        
        #endregion
    }
}
