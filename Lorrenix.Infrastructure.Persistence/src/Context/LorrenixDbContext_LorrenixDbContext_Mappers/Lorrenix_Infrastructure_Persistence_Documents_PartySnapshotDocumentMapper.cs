/*
 * Maps a snapshot of a party's identifiers, names, tax regime, postal address and electronic
 * contact details to and from a flat BLite BSON document of sixteen string elements. Every field
 * is optional: SerializeFields and Serialize write a null as an explicit BSON null, so all sixteen
 * keys are present in each stored document, and Deserialize turns those nulls back into null
 * strings. SerializeFields writes into a document the caller opened, while Serialize opens and
 * closes its own and returns the writer position. Deserialize gathers values into locals before
 * setting them on a new object, so element order on disk does not matter.
 */
namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers;

public class Lorrenix_Infrastructure_Persistence_Documents_PartySnapshotDocumentMapper
{
    /// <summary>
    /// Four properties are registered for BLite's GDPR handling, each paired with the lower-case
    /// key it is stored under: FiscalCode at Sensitive level, and CompanyName, FirstName and
    /// LastName at Personal level. The remaining constructor argument is false for all four.
    /// </summary>
    public static global::System.Collections.Generic.IReadOnlyList<global::BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; } = [new global::BLite.Core.GDPR.PersonalDataField("FiscalCode", global::BLite.Core.GDPR.DataSensitivity.Sensitive, false, "fiscalcode"), new global::BLite.Core.GDPR.PersonalDataField("CompanyName", global::BLite.Core.GDPR.DataSensitivity.Personal, false, "companyname"), new global::BLite.Core.GDPR.PersonalDataField("FirstName", global::BLite.Core.GDPR.DataSensitivity.Personal, false, "firstname"), new global::BLite.Core.GDPR.PersonalDataField("LastName", global::BLite.Core.GDPR.DataSensitivity.Personal, false, "lastname")];

    /// <summary>
    /// No field is named as the timestamp for personal data in this document.
    /// </summary>
    public static string? PersonalDataTimestampField { get; } = null;
    public void SerializeFields(global::Lorrenix.Infrastructure.Persistence.Documents.PartySnapshotDocument entity, ref global::BLite.Bson.BsonSpanWriter writer)
    {
        // Keys are the property names in lower case, and Deserialize matches them exactly.
        // Renaming a key here without changing the matching case there makes the value be skipped
        // and read back as null.
        if (entity.CountryCode != null) { writer.WriteString("countrycode", entity.CountryCode); }
        else { writer.WriteNull("countrycode"); }
        // CountryCode and VatId are separate from AddressCountry, which is written later with the
        // address block; each has its own key and none is derived from another.
        if (entity.VatId != null) { writer.WriteString("vatid", entity.VatId); }
        else { writer.WriteNull("vatid"); }
        if (entity.FiscalCode != null) { writer.WriteString("fiscalcode", entity.FiscalCode); }
        else { writer.WriteNull("fiscalcode"); }
        if (entity.CompanyName != null) { writer.WriteString("companyname", entity.CompanyName); }
        else { writer.WriteNull("companyname"); }
        if (entity.FirstName != null) { writer.WriteString("firstname", entity.FirstName); }
        else { writer.WriteNull("firstname"); }
        if (entity.LastName != null) { writer.WriteString("lastname", entity.LastName); }
        else { writer.WriteNull("lastname"); }
        if (entity.TaxRegime != null) { writer.WriteString("taxregime", entity.TaxRegime); }
        else { writer.WriteNull("taxregime"); }
        if (entity.Street != null) { writer.WriteString("street", entity.Street); }
        else { writer.WriteNull("street"); }
        if (entity.StreetNumber != null) { writer.WriteString("streetnumber", entity.StreetNumber); }
        else { writer.WriteNull("streetnumber"); }
        if (entity.PostalCode != null) { writer.WriteString("postalcode", entity.PostalCode); }
        else { writer.WriteNull("postalcode"); }
        if (entity.City != null) { writer.WriteString("city", entity.City); }
        else { writer.WriteNull("city"); }
        if (entity.Province != null) { writer.WriteString("province", entity.Province); }
        else { writer.WriteNull("province"); }
        if (entity.AddressCountry != null) { writer.WriteString("addresscountry", entity.AddressCountry); }
        else { writer.WriteNull("addresscountry"); }
        if (entity.Email != null) { writer.WriteString("email", entity.Email); }
        else { writer.WriteNull("email"); }
        if (entity.SdiCode != null) { writer.WriteString("sdicode", entity.SdiCode); }
        else { writer.WriteNull("sdicode"); }
        // PecAddress is the last element; SerializeFields stops here and leaves closing the
        // document to whichever caller opened it.
        if (entity.PecAddress != null) { writer.WriteString("pecaddress", entity.PecAddress); }
        else { writer.WriteNull("pecaddress"); }
    }

    public int Serialize(global::Lorrenix.Infrastructure.Persistence.Documents.PartySnapshotDocument entity, global::BLite.Bson.BsonSpanWriter writer)
    {
        // sizePos is the value BeginDocument hands back and EndDocument takes to close this
        // document after the sixteen elements.
        var sizePos = writer.BeginDocument();
        if (entity.CountryCode != null) { writer.WriteString("countrycode", entity.CountryCode); }
        else { writer.WriteNull("countrycode"); }
        if (entity.VatId != null) { writer.WriteString("vatid", entity.VatId); }
        else { writer.WriteNull("vatid"); }
        if (entity.FiscalCode != null) { writer.WriteString("fiscalcode", entity.FiscalCode); }
        else { writer.WriteNull("fiscalcode"); }
        if (entity.CompanyName != null) { writer.WriteString("companyname", entity.CompanyName); }
        else { writer.WriteNull("companyname"); }
        if (entity.FirstName != null) { writer.WriteString("firstname", entity.FirstName); }
        else { writer.WriteNull("firstname"); }
        if (entity.LastName != null) { writer.WriteString("lastname", entity.LastName); }
        else { writer.WriteNull("lastname"); }
        if (entity.TaxRegime != null) { writer.WriteString("taxregime", entity.TaxRegime); }
        else { writer.WriteNull("taxregime"); }
        if (entity.Street != null) { writer.WriteString("street", entity.Street); }
        else { writer.WriteNull("street"); }
        if (entity.StreetNumber != null) { writer.WriteString("streetnumber", entity.StreetNumber); }
        else { writer.WriteNull("streetnumber"); }
        if (entity.PostalCode != null) { writer.WriteString("postalcode", entity.PostalCode); }
        else { writer.WriteNull("postalcode"); }
        if (entity.City != null) { writer.WriteString("city", entity.City); }
        else { writer.WriteNull("city"); }
        if (entity.Province != null) { writer.WriteString("province", entity.Province); }
        else { writer.WriteNull("province"); }
        if (entity.AddressCountry != null) { writer.WriteString("addresscountry", entity.AddressCountry); }
        else { writer.WriteNull("addresscountry"); }
        if (entity.Email != null) { writer.WriteString("email", entity.Email); }
        else { writer.WriteNull("email"); }
        if (entity.SdiCode != null) { writer.WriteString("sdicode", entity.SdiCode); }
        else { writer.WriteNull("sdicode"); }
        if (entity.PecAddress != null) { writer.WriteString("pecaddress", entity.PecAddress); }
        else { writer.WriteNull("pecaddress"); }
        // The element list between BeginDocument and EndDocument repeats SerializeFields element
        // for element. Keeping the two identical keeps documents written either way readable by
        // Deserialize.
        writer.EndDocument(sizePos);
        // The returned value is the writer position after the document is closed.
        return writer.Position;
    }

    public global::Lorrenix.Infrastructure.Persistence.Documents.PartySnapshotDocument Deserialize(ref global::BLite.Bson.BsonSpanReader reader)
    {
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
        string? _addressCountry = null;
        string? _email = null;
        string? _sdiCode = null;
        string? _pecAddress = null;
        var size = reader.ReadDocumentSize();
        // end is one past the last byte of the document, since the size prefix counts its own four
        // bytes. For a 200-byte document whose prefix ends at offset 4, end is 4 + 200 - 4 = 200.
        var end = reader.Position + size - 4;
        while (reader.Position < end)
        {
            var bsonType = reader.ReadBsonType();
            // Reaching the terminating EndOfDocument byte stops the loop even when end has not yet
            // been reached.
            if (bsonType == global::BLite.Bson.BsonType.EndOfDocument) break;
            var elemName = reader.ReadElementHeader();
            switch (elemName)
            {
                case "countrycode":
                    // Each string element is tested for BSON null before ReadString, so a null
                    // written by Serialize comes back as null rather than being read as text.
                    _countryCode = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString();
                    break;
                case "vatid":
                    _vatId = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString();
                    break;
                case "fiscalcode":
                    // FiscalCode is read like the other strings here; its Sensitive marking lives
                    // only in PersonalDataFields.
                    _fiscalCode = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString();
                    break;
                case "companyname":
                    _companyName = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString();
                    break;
                case "firstname":
                    _firstName = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString();
                    break;
                case "lastname":
                    _lastName = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString();
                    break;
                case "taxregime":
                    _taxRegime = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString();
                    break;
                case "street":
                    _street = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString();
                    break;
                case "streetnumber":
                    _streetNumber = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString();
                    break;
                case "postalcode":
                    _postalCode = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString();
                    break;
                case "city":
                    _city = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString();
                    break;
                case "province":
                    _province = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString();
                    break;
                case "addresscountry":
                    _addressCountry = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString();
                    break;
                case "email":
                    _email = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString();
                    break;
                case "sdicode":
                    _sdiCode = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString();
                    break;
                case "pecaddress":
                    _pecAddress = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString();
                    break;
                default:
                    // Elements with any other name, such as fields this mapper does not know, are
                    // skipped by their BSON type so the next element header is read from the right
                    // place.
                    reader.SkipValue(bsonType);
                    break;
            }
        }

        // A key absent from the stored document leaves its local at null, so the matching property
        // is set to null. If a key appears twice, the last value wins.
        var result = new global::Lorrenix.Infrastructure.Persistence.Documents.PartySnapshotDocument();
        result.CountryCode = _countryCode;
        result.VatId = _vatId;
        result.FiscalCode = _fiscalCode;
        result.CompanyName = _companyName;
        result.FirstName = _firstName;
        result.LastName = _lastName;
        result.TaxRegime = _taxRegime;
        result.Street = _street;
        result.StreetNumber = _streetNumber;
        result.PostalCode = _postalCode;
        result.City = _city;
        result.Province = _province;
        result.AddressCountry = _addressCountry;
        result.Email = _email;
        result.SdiCode = _sdiCode;
        result.PecAddress = _pecAddress;
        return result;
    }

}
