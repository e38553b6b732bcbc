/*
 * Turns application DTOs into the XML model and returns it as a zip holding a single XML entry.
 * Build maps the owner and every expense, encrypting the tax codes through SanitelCifraturaService
 * and formatting dates and amounts with the invariant culture. It then serializes the model as
 * UTF-8 without a BOM and places the bytes in an entry named after nomeFile. The serializer, the
 * namespace set and the writer settings are static and are built once for all instances.
 */
using System.Globalization;
using System.IO.Compression;
using System.Xml;
using System.Xml.Serialization;
using Lorrenix.Application.TesseraSanitaria.DTOs;
using Lorrenix.Domain.TesseraSanitaria;
using Lorrenix.Infrastructure.TesseraSanitaria.Crypto;
using InfraXml = Lorrenix.Infrastructure.TesseraSanitaria.Models.Xml;

namespace Lorrenix.Infrastructure.TesseraSanitaria.Services;

/// <summary>
/// Builder infrastrutturale che, a partire da DTO applicativi validati,
/// produce il file ZIP conforme allo schema XSD del Sistema TS.
/// Cifra automaticamente il Codice Fiscale del cittadino tramite <see cref="SanitelCifraturaService"/>.
/// </summary>
internal sealed class TesseraSanitariaXmlBuilder
{
    /// <summary>
    /// Building an XmlSerializer is costly, so one instance for the root type is created once and
    /// shared.
    /// </summary>
    private static readonly XmlSerializer Serializer = new(typeof(InfraXml.PrecompilataXml));

    /// <summary>
    /// Only the xsi prefix is registered, so the root gets that one declaration and not the xsi and
    /// xsd pair the serializer adds by default.
    /// </summary>
    private static readonly XmlSerializerNamespaces XsiNamespaces = BuildNamespaces();

    /// <summary>
    /// UTF8Encoding(false) writes no byte-order mark, while the XML declaration is kept and the
    /// output is written on one line.
    /// </summary>
    private static readonly XmlWriterSettings WriterSettings = new()
    {
        Encoding = new System.Text.UTF8Encoding(false),
        Indent = false,
        OmitXmlDeclaration = false,
    };

    private readonly SanitelCifraturaService _cifratura;

    public TesseraSanitariaXmlBuilder(SanitelCifraturaService cifratura)
    {
        _cifratura = cifratura;
    }

    /// <summary>
    /// Genera il file ZIP contenente l'XML conforme allo schema del Sistema TS.
    /// <para>
    /// Il nome della voce del file ZIP è ricavato da <paramref name="nomeFile"/>
    /// con estensione <c>.xml</c>.
    /// </para>
    /// </summary>
    public byte[] Build(
        string nomeFile,
        ProprietarioDto proprietario,
        IReadOnlyList<SpesaSanitariaDto> spese)
    {
        // Each DTO becomes one documentoSpesa in input order; an empty list yields a document with
        // no expenses.
        InfraXml.PrecompilataXml model = new()
        {
            Proprietario = MapProprietario(proprietario),
            DocumentiSpesa = spese.Select(MapDocumento).ToList(),
        };

        // The directory and the last extension are dropped, so "dir/invio.zip" gives "invio.xml"
        // and "a.b.zip" gives "a.b.xml".
        string xmlEntryName = Path.GetFileNameWithoutExtension(nomeFile) + ".xml";

        byte[] xmlBytes = SerializeXml(model);

        return BuildZip(xmlEntryName, xmlBytes);
    }

    /// <summary>
    /// The owner's tax code is encrypted only when present; null leaves the element out.
    /// </summary>
    private InfraXml.ProprietarioXml MapProprietario(ProprietarioDto dto) => new()
    {
        CodiceRegione = dto.CodiceRegione,
        CodiceAsl = dto.CodiceAsl,
        CodiceSSA = dto.CodiceSSA,
        CfProprietario = dto.CfProprietario is not null
            ? _cifratura.Cifra(dto.CfProprietario)
            : null,
    };

    private InfraXml.DocumentoSpesaXml MapDocumento(SpesaSanitariaDto dto) => new()
    {
        IdSpesa = MapId(dto.IdSpesa),
        IdRimborso = dto.IdRimborso is not null ? MapId(dto.IdRimborso) : null,
        DataPagamento = dto.DataPagamento.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
        FlagPagamentoAnticipato = dto.FlagPagamentoAnticipato ? "1" : null,
        // Enum.ToString() → il nome della costante, come richiesto dall'XSD.
        FlagOperazione = dto.FlagOperazione.ToString(),
        CfCittadino = dto.CfCittadino is not null
            ? _cifratura.Cifra(dto.CfCittadino)
            : null,
        PagamentoTracciato = dto.PagamentoTracciato,
        TipoDocumento = dto.TipoDocumento?.ToString(),
        FlagOpposizione = dto.FlagOpposizione ? "1" : "0",
        VociSpesa = dto.VociSpesa.Select(MapVoce).ToList(),
    };

    /// <summary>
    /// This mapping is shared by the expense id and the optional refund id.
    /// </summary>
    private static InfraXml.IdDocumentoFiscaleXml MapId(NumDocumentoFiscaleDto dto) => new()
    {
        PIva = dto.PIva,
        DataEmissione = dto.DataEmissione.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
        NumDocumentoFiscale = new InfraXml.NumDocumentoFiscaleXml
        {
            Dispositivo = dto.Dispositivo,
            NumDocumento = dto.NumDocumento,
        },
    };

    private static InfraXml.VoceSpesaXml MapVoce(VoceSpesaDto dto) => new()
    {
        TipoSpesa = dto.TipoSpesa.ToString(),
        FlagTipoSpesa = dto.FlagTipoSpesa,
        Importo = dto.Importo.ToString("F2", CultureInfo.InvariantCulture),
        AliquotaIva = dto.AliquotaIva?.ToString("F2", CultureInfo.InvariantCulture),
        NaturaIva = dto.NaturaIva,
    };

    private static byte[] SerializeXml(InfraXml.PrecompilataXml model)
    {
        using MemoryStream ms = new();
        using XmlWriter writer = XmlWriter.Create(ms, WriterSettings);
        Serializer.Serialize(writer, model, XsiNamespaces);
        return ms.ToArray();
    }

    private static byte[] BuildZip(string xmlEntryName, byte[] xmlBytes)
    {
        using MemoryStream zipStream = new();
        // leaveOpen keeps zipStream usable after the archive is disposed, and the archive writes
        // its central directory on dispose, so ToArray must run after this block closes or the zip
        // would be incomplete.
        using (ZipArchive archive = new(zipStream, ZipArchiveMode.Create, leaveOpen: true))
        {
            ZipArchiveEntry entry = archive.CreateEntry(xmlEntryName, CompressionLevel.Optimal);
            using Stream entryStream = entry.Open();
            entryStream.Write(xmlBytes, 0, xmlBytes.Length);
        }
        return zipStream.ToArray();
    }

    private static XmlSerializerNamespaces BuildNamespaces()
    {
        XmlSerializerNamespaces ns = new();
        ns.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
        return ns;
    }
}
