/*
 * Serializes SupplierInfoDocument to BSON and back. It has seventeen nullable strings, three
 * nullable decimals stored as Decimal128, and two booleans. Serialize and SerializeFields write
 * the same twenty-five elements in the same order, differing only in whether this code opens and
 * closes the document. Deserialize reads the elements in any order into typed locals, skips keys
 * it does not know, and then assigns every local to a new object. Nullable fields round-trip as
 * BSON nulls. The two booleans have no null form and fall back to false when their keys are
 * absent.
 */
using System;
using System.Collections.Generic;
using BLite.Bson;
using BLite.Core.Metadata;
using BLite.Core.GDPR;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixMasterDbContext_LorrenixMasterDbContext_Mappers;

public class Lorrenix_Infrastructure_Persistence_Documents_SupplierInfoDocumentMapper
{
    /// <summary>
    /// Although the entity has fields such as FirstName and Email, this list is empty, so none of
    /// them is declared as personal data here.
    /// </summary>
    public static IReadOnlyList<PersonalDataField> PersonalDataFields { get; } = Array.Empty<PersonalDataField>();

    public static string? PersonalDataTimestampField { get; } = null;

    /// <summary>
    /// Emits all twenty-five elements without a document frame. The caller must have begun a
    /// document and must end it afterwards for the bytes to form valid BSON.
    /// </summary>
    public void SerializeFields(SupplierInfoDocument entity, ref BsonSpanWriter writer)
    {
        // Every string property follows the same rule: write the value when present, otherwise
        // write a BSON null under the same key, so the key set never depends on the data.
        if (entity.CountryCode is not null) writer.WriteString("countrycode", entity.CountryCode);
        else writer.WriteNull("countrycode");

        if (entity.VatId is not null) writer.WriteString("vatid", entity.VatId);
        else writer.WriteNull("vatid");

        if (entity.FiscalCode is not null) writer.WriteString("fiscalcode", entity.FiscalCode);
        else writer.WriteNull("fiscalcode");

        if (entity.CompanyName is not null) writer.WriteString("companyname", entity.CompanyName);
        else writer.WriteNull("companyname");

        if (entity.FirstName is not null) writer.WriteString("firstname", entity.FirstName);
        else writer.WriteNull("firstname");

        if (entity.LastName is not null) writer.WriteString("lastname", entity.LastName);
        else writer.WriteNull("lastname");

        if (entity.TaxRegime is not null) writer.WriteString("taxregime", entity.TaxRegime);
        else writer.WriteNull("taxregime");

        if (entity.Street is not null) writer.WriteString("street", entity.Street);
        else writer.WriteNull("street");

        if (entity.StreetNumber is not null) writer.WriteString("streetnumber", entity.StreetNumber);
        else writer.WriteNull("streetnumber");

        if (entity.PostalCode is not null) writer.WriteString("postalcode", entity.PostalCode);
        else writer.WriteNull("postalcode");

        if (entity.City is not null) writer.WriteString("city", entity.City);
        else writer.WriteNull("city");

        if (entity.Province is not null) writer.WriteString("province", entity.Province);
        else writer.WriteNull("province");

        if (entity.Country is not null) writer.WriteString("country", entity.Country);
        else writer.WriteNull("country");

        if (entity.Phone is not null) writer.WriteString("phone", entity.Phone);
        else writer.WriteNull("phone");

        if (entity.Fax is not null) writer.WriteString("fax", entity.Fax);
        else writer.WriteNull("fax");

        if (entity.Email is not null) writer.WriteString("email", entity.Email);
        else writer.WriteNull("email");

        if (entity.AdminReference is not null) writer.WriteString("adminreference", entity.AdminReference);
        else writer.WriteNull("adminreference");

        // Booleans have no null branch, and false is written like any other value.
        writer.WriteBoolean("applystampbydefault", entity.ApplyStampByDefault);

        if (entity.DefaultWithholdingType is not null) writer.WriteString("defaultwithholdingtype", entity.DefaultWithholdingType);
        else writer.WriteNull("defaultwithholdingtype");

        // The nullable decimal is unwrapped with .Value only after the null check, so a null rate
        // becomes a BSON null instead of throwing.
        if (entity.DefaultWithholdingRate is not null) writer.WriteDecimal128("defaultwithholdingrate", entity.DefaultWithholdingRate.Value);
        else writer.WriteNull("defaultwithholdingrate");

        if (entity.DefaultWithholdingPaymentReason is not null) writer.WriteString("defaultwithholdingpaymentreason", entity.DefaultWithholdingPaymentReason);
        else writer.WriteNull("defaultwithholdingpaymentreason");

        if (entity.DefaultRivalsaTipoCassa is not null) writer.WriteString("defaultrivalsatipocassa", entity.DefaultRivalsaTipoCassa);
        else writer.WriteNull("defaultrivalsatipocassa");

        if (entity.DefaultRivalsaRate is not null) writer.WriteDecimal128("defaultrivalsarate", entity.DefaultRivalsaRate.Value);
        else writer.WriteNull("defaultrivalsarate");

        if (entity.DefaultRivalsaVatRate is not null) writer.WriteDecimal128("defaultrivalsavatrate", entity.DefaultRivalsaVatRate.Value);
        else writer.WriteNull("defaultrivalsavatrate");

        // This is the last element of the field set, and SerializeFields ends here without writing
        // a terminator.
        writer.WriteBoolean("defaultrivalsasubjecttowithholding", entity.DefaultRivalsaSubjectToWithholding);
    }

    /// <summary>
    /// Produces one complete document by bracketing the same field sequence as SerializeFields
    /// between BeginDocument and EndDocument. The two lists must be kept in step if a field is
    /// added.
    /// </summary>
    public int Serialize(SupplierInfoDocument entity, BsonSpanWriter writer)
    {
        var sizePos = writer.BeginDocument();

        if (entity.CountryCode is not null) writer.WriteString("countrycode", entity.CountryCode);
        else writer.WriteNull("countrycode");

        if (entity.VatId is not null) writer.WriteString("vatid", entity.VatId);
        else writer.WriteNull("vatid");

        if (entity.FiscalCode is not null) writer.WriteString("fiscalcode", entity.FiscalCode);
        else writer.WriteNull("fiscalcode");

        if (entity.CompanyName is not null) writer.WriteString("companyname", entity.CompanyName);
        else writer.WriteNull("companyname");

        if (entity.FirstName is not null) writer.WriteString("firstname", entity.FirstName);
        else writer.WriteNull("firstname");

        if (entity.LastName is not null) writer.WriteString("lastname", entity.LastName);
        else writer.WriteNull("lastname");

        if (entity.TaxRegime is not null) writer.WriteString("taxregime", entity.TaxRegime);
        else writer.WriteNull("taxregime");

        if (entity.Street is not null) writer.WriteString("street", entity.Street);
        else writer.WriteNull("street");

        if (entity.StreetNumber is not null) writer.WriteString("streetnumber", entity.StreetNumber);
        else writer.WriteNull("streetnumber");

        if (entity.PostalCode is not null) writer.WriteString("postalcode", entity.PostalCode);
        else writer.WriteNull("postalcode");

        if (entity.City is not null) writer.WriteString("city", entity.City);
        else writer.WriteNull("city");

        if (entity.Province is not null) writer.WriteString("province", entity.Province);
        else writer.WriteNull("province");

        if (entity.Country is not null) writer.WriteString("country", entity.Country);
        else writer.WriteNull("country");

        if (entity.Phone is not null) writer.WriteString("phone", entity.Phone);
        else writer.WriteNull("phone");

        if (entity.Fax is not null) writer.WriteString("fax", entity.Fax);
        else writer.WriteNull("fax");

        if (entity.Email is not null) writer.WriteString("email", entity.Email);
        else writer.WriteNull("email");

        if (entity.AdminReference is not null) writer.WriteString("adminreference", entity.AdminReference);
        else writer.WriteNull("adminreference");

        // Same unconditional boolean write as in SerializeFields, so a reader of either output
        // sees an identical key set.
        writer.WriteBoolean("applystampbydefault", entity.ApplyStampByDefault);

        if (entity.DefaultWithholdingType is not null) writer.WriteString("defaultwithholdingtype", entity.DefaultWithholdingType);
        else writer.WriteNull("defaultwithholdingtype");

        // Decimal128 keeps the decimal's value in a BSON decimal element. Reading it back uses
        // ReadDecimal128 in the matching case below.
        if (entity.DefaultWithholdingRate is not null) writer.WriteDecimal128("defaultwithholdingrate", entity.DefaultWithholdingRate.Value);
        else writer.WriteNull("defaultwithholdingrate");

        if (entity.DefaultWithholdingPaymentReason is not null) writer.WriteString("defaultwithholdingpaymentreason", entity.DefaultWithholdingPaymentReason);
        else writer.WriteNull("defaultwithholdingpaymentreason");

        if (entity.DefaultRivalsaTipoCassa is not null) writer.WriteString("defaultrivalsatipocassa", entity.DefaultRivalsaTipoCassa);
        else writer.WriteNull("defaultrivalsatipocassa");

        if (entity.DefaultRivalsaRate is not null) writer.WriteDecimal128("defaultrivalsarate", entity.DefaultRivalsaRate.Value);
        else writer.WriteNull("defaultrivalsarate");

        if (entity.DefaultRivalsaVatRate is not null) writer.WriteDecimal128("defaultrivalsavatrate", entity.DefaultRivalsaVatRate.Value);
        else writer.WriteNull("defaultrivalsavatrate");

        writer.WriteBoolean("defaultrivalsasubjecttowithholding", entity.DefaultRivalsaSubjectToWithholding);

        // Closes the document using the position taken from BeginDocument. Without this step, the
        // size and terminator opened at the start would never be finished.
        writer.EndDocument(sizePos);
        // The return value is the writer's position after the close, so a caller starting at 0
        // gets the number of bytes written.
        return writer.Position;
    }

    /// <summary>
    /// Rebuilds the entity from one BSON document. Each element is routed by key to a local, and
    /// the object is assembled only after the loop. An element may therefore appear anywhere in the
    /// document, and a repeated key keeps its last value.
    /// </summary>
    public SupplierInfoDocument Deserialize(ref BsonSpanReader reader)
    {
        // Strings and decimals start null, so any key missing from the document stays null on the
        // result.
        string? _countryCode = null;
        string? _vatId = null;
        string? _fiscalCode = null;
        string? _companyName = null;
        string? _firstName = null;
        string? _lastName = null;
        string? _taxRegime = null;
        string? _street = null;
        string? _streetNumber = null;
        string? _postalCode = null;
        string? _city = null;
        string? _province = null;
        string? _country = null;
        string? _phone = null;
        string? _fax = null;
        string? _email = null;
        string? _adminReference = null;
        // The booleans start as false. A document without "applystampbydefault" yields false,
        // which cannot be told apart from a stored false.
        bool _applyStampByDefault = default!;
        string? _defaultWithholdingType = null;
        decimal? _defaultWithholdingRate = null;
        string? _defaultWithholdingPaymentReason = null;
        string? _defaultRivalsaTipoCassa = null;
        decimal? _defaultRivalsaRate = null;
        decimal? _defaultRivalsaVatRate = null;
        bool _defaultRivalsaSubjectToWithholding = default!;
        var _bsonSize = reader.ReadDocumentSize();
        // The four bytes subtracted are the size prefix already read. A 200-byte document whose
        // prefix starts at position 0 ends at 4 + 200 - 4 = 200.
        var _end = reader.Position + _bsonSize - 4;

        // The loop ends either on reaching the computed end or on the end-of-document marker,
        // whichever comes first.
        while (reader.Position < _end)
        {
            var _bsonType = reader.ReadBsonType();
            if (_bsonType == BsonType.EndOfDocument) break;

            // Element names are compared exactly as stored, and every key written by the serialize
            // methods is lowercase.
            var _name = reader.ReadElementHeader();
            switch (_name)
            {
                case "countrycode":
                    // When the element is a BSON null, no value bytes follow, so reading a string
                    // here would misread the next element. The break leaves the field null.
                    if (_bsonType == BsonType.Null) { _countryCode = null; break; }
                    _countryCode = reader.ReadString();
                    break;
                case "vatid":
                    if (_bsonType == BsonType.Null) { _vatId = null; break; }
                    _vatId = reader.ReadString();
                    break;
                case "fiscalcode":
                    if (_bsonType == BsonType.Null) { _fiscalCode = null; break; }
                    _fiscalCode = reader.ReadString();
                    break;
                case "companyname":
                    if (_bsonType == BsonType.Null) { _companyName = null; break; }
                    _companyName = reader.ReadString();
                    break;
                case "firstname":
                    if (_bsonType == BsonType.Null) { _firstName = null; break; }
                    _firstName = reader.ReadString();
                    break;
                case "lastname":
                    if (_bsonType == BsonType.Null) { _lastName = null; break; }
                    _lastName = reader.ReadString();
                    break;
                case "taxregime":
                    if (_bsonType == BsonType.Null) { _taxRegime = null; break; }
                    _taxRegime = reader.ReadString();
                    break;
                case "street":
                    if (_bsonType == BsonType.Null) { _street = null; break; }
                    _street = reader.ReadString();
                    break;
                case "streetnumber":
                    if (_bsonType == BsonType.Null) { _streetNumber = null; break; }
                    _streetNumber = reader.ReadString();
                    break;
                case "postalcode":
                    if (_bsonType == BsonType.Null) { _postalCode = null; break; }
                    _postalCode = reader.ReadString();
                    break;
                case "city":
                    if (_bsonType == BsonType.Null) { _city = null; break; }
                    _city = reader.ReadString();
                    break;
                case "province":
                    if (_bsonType == BsonType.Null) { _province = null; break; }
                    _province = reader.ReadString();
                    break;
                case "country":
                    if (_bsonType == BsonType.Null) { _country = null; break; }
                    _country = reader.ReadString();
                    break;
                case "phone":
                    if (_bsonType == BsonType.Null) { _phone = null; break; }
                    _phone = reader.ReadString();
                    break;
                case "fax":
                    if (_bsonType == BsonType.Null) { _fax = null; break; }
                    _fax = reader.ReadString();
                    break;
                case "email":
                    if (_bsonType == BsonType.Null) { _email = null; break; }
                    _email = reader.ReadString();
                    break;
                case "adminreference":
                    if (_bsonType == BsonType.Null) { _adminReference = null; break; }
                    _adminReference = reader.ReadString();
                    break;
                case "applystampbydefault":
                    // No null check is made for this boolean, unlike the nullable fields. The
                    // serialize methods never write null for it.
                    _applyStampByDefault = reader.ReadBoolean();
                    break;
                case "defaultwithholdingtype":
                    if (_bsonType == BsonType.Null) { _defaultWithholdingType = null; break; }
                    _defaultWithholdingType = reader.ReadString();
                    break;
                case "defaultwithholdingrate":
                    if (_bsonType == BsonType.Null) { _defaultWithholdingRate = null; break; }
                    // Decimal elements get the same null guard as strings, since the rate
                    // properties are nullable and are written as null when empty.
                    _defaultWithholdingRate = reader.ReadDecimal128();
                    break;
                case "defaultwithholdingpaymentreason":
                    if (_bsonType == BsonType.Null) { _defaultWithholdingPaymentReason = null; break; }
                    _defaultWithholdingPaymentReason = reader.ReadString();
                    break;
                case "defaultrivalsatipocassa":
                    if (_bsonType == BsonType.Null) { _defaultRivalsaTipoCassa = null; break; }
                    _defaultRivalsaTipoCassa = reader.ReadString();
                    break;
                case "defaultrivalsarate":
                    if (_bsonType == BsonType.Null) { _defaultRivalsaRate = null; break; }
                    _defaultRivalsaRate = reader.ReadDecimal128();
                    break;
                case "defaultrivalsavatrate":
                    if (_bsonType == BsonType.Null) { _defaultRivalsaVatRate = null; break; }
                    _defaultRivalsaVatRate = reader.ReadDecimal128();
                    break;
                case "defaultrivalsasubjecttowithholding":
                    // Read like applystampbydefault, with no null branch.
                    _defaultRivalsaSubjectToWithholding = reader.ReadBoolean();
                    break;
                default:
                    // Keys not listed above, such as fields that no longer exist on the entity,
                    // are skipped according to their BSON type so parsing continues.
                    reader.SkipValue(_bsonType);
                    break;
            }
        }

        // The object is built with an empty initializer, and every field is set afterwards from
        // the collected locals.
        var result = new SupplierInfoDocument
        {
        };

        // The conditional yields the same value as a plain assignment, so null stays null and any
        // string passes through unchanged.
        result.CountryCode = _countryCode is null ? null : _countryCode;
        result.VatId = _vatId;
        result.FiscalCode = _fiscalCode;
        result.CompanyName = _companyName;
        result.FirstName = _firstName;
        result.LastName = _lastName;
        result.TaxRegime = _taxRegime is null ? null : _taxRegime;
        result.Street = _street is null ? null : _street;
        result.StreetNumber = _streetNumber;
        result.PostalCode = _postalCode is null ? null : _postalCode;
        result.City = _city is null ? null : _city;
        result.Province = _province;
        result.Country = _country is null ? null : _country;
        result.Phone = _phone;
        result.Fax = _fax;
        result.Email = _email;
        result.AdminReference = _adminReference;
        // The null-forgiving operator has no effect on a bool. The value read, or false if the key
        // was absent, is assigned as is.
        result.ApplyStampByDefault = _applyStampByDefault!;
        result.DefaultWithholdingType = _defaultWithholdingType;
        // A missing or null rate stays null on the entity rather than becoming 0, unlike the int
        // fields in the counter mapper.
        result.DefaultWithholdingRate = _defaultWithholdingRate;
        result.DefaultWithholdingPaymentReason = _defaultWithholdingPaymentReason;
        result.DefaultRivalsaTipoCassa = _defaultRivalsaTipoCassa;
        result.DefaultRivalsaRate = _defaultRivalsaRate;
        result.DefaultRivalsaVatRate = _defaultRivalsaVatRate;
        // This is the last assignment. The returned object has all twenty-five properties set from
        // the document or from their defaults.
        result.DefaultRivalsaSubjectToWithholding = _defaultRivalsaSubjectToWithholding!;
        return result;
    }
}
