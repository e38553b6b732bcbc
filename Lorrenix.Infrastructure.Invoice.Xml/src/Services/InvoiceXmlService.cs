/*
 * Turns FatturaElettronicaType object graphs into FatturaPA XML and back, and checks XML text
 * against an XSD embedded in the assembly. Serialize writes through Write into a memory buffer and
 * decodes it as UTF-8, and SerializeAsync copies that same string's bytes to a caller's stream.
 * DeserializeAsync reads the whole stream into a string and hands it to Deserialize, so both read
 * paths parse the same way. ValidateWithDetails loads the schema set on first use and collects
 * every event while reading to the end. Validate turns those events into errors. Most failures
 * come back as ErrorOr errors with codes starting "InvoiceXml." rather than as exceptions.
 */
using ErrorOr;
using Lorrenix.Infrastructure.Invoice.Xml.Models;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Lorrenix.Infrastructure.Invoice.Xml.Services;

/// <summary>
/// Implementazione di <see cref="IInvoiceXmlService"/> con XmlSerializer; la validazione usa lo
/// schema FatturaPA 1.2 incorporato come risorsa ("Lorrenix.Infrastructure.Invoice.Xml.Schemas.FatturaPA_v1.2.xsd").
/// </summary>
public sealed class InvoiceXmlService : IInvoiceXmlService
{
    private const string FatturaNamespace = "http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2";
    private const string SchemaResourceName = "Lorrenix.Infrastructure.Invoice.Xml.Schemas.FatturaPA_v1.2.xsd";

    /// <summary>
    /// XmlSerializer builds its mapping for the type when it is constructed, so one static instance
    /// is shared by every call instead of being rebuilt each time.
    /// </summary>
    private static readonly XmlSerializer Serializer = new(typeof(FatturaElettronicaType));
    /// <summary>
    /// LoadSchemas runs only on the first read of Value, and concurrent first callers wait for that
    /// single load. If it throws, Lazy keeps the exception and every later read rethrows it, which
    /// ValidateWithDetails reports as SchemaNotLoaded.
    /// </summary>
    private static readonly Lazy<XmlSchemaSet> Schemas = new(LoadSchemas, LazyThreadSafetyMode.ExecutionAndPublication);

    public ErrorOr<string> Serialize(FatturaElettronicaType invoice)
    {
        try
        {
            using var stream = new MemoryStream();
            Write(invoice, stream);
            // Write emits no byte-order mark, so the decoded string has no leading U+FEFF, while
            // its XML declaration still names utf-8.
            return Encoding.UTF8.GetString(stream.ToArray());
        }
        catch (Exception ex)
        {
            // XmlSerializer wraps the real cause in an outer exception, so Describe adds the inner
            // message to make the detail visible.
            return Error.Failure("InvoiceXml.SerializeFailed", $"Errore durante la serializzazione XML: {Describe(ex)}");
        }
    }

    public async Task<ErrorOr<Success>> SerializeAsync(FatturaElettronicaType invoice, Stream outputStream)
    {
        // The XML is built completely before anything is written, so a serialization failure
        // leaves the output stream untouched.
        var xml = Serialize(invoice);
        if (xml.IsError)
            return xml.Errors;

        try
        {
            var bytes = Encoding.UTF8.GetBytes(xml.Value);
            await outputStream.WriteAsync(bytes);
            // The stream is flushed but neither rewound nor disposed; the caller keeps ownership
            // of it.
            await outputStream.FlushAsync();
            return Result.Success;
        }
        catch (Exception ex)
        {
            return Error.Failure("InvoiceXml.WriteFailed", $"Errore durante la scrittura dell'XML: {ex.Message}");
        }
    }

    public ErrorOr<FatturaElettronicaType> Deserialize(string xmlContent)
    {
        if (string.IsNullOrWhiteSpace(xmlContent))
            return Error.Validation("InvoiceXml.Empty", "Il contenuto XML è vuoto.");

        try
        {
            // With DTD processing prohibited, a document carrying a DOCTYPE throws XmlException
            // and is reported as DeserializeFailed below.
            using var reader = XmlReader.Create(new StringReader(xmlContent), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit });
            // A root element the serializer does not map throws and lands in the catch; this check
            // covers any other result that is not a FatturaElettronicaType.
            if (Serializer.Deserialize(reader) is not FatturaElettronicaType fattura)
                return Error.Validation("InvoiceXml.NotFattura", "Il documento non è una FatturaElettronica.");
            return fattura;
        }
        catch (Exception ex)
        {
            return Error.Validation("InvoiceXml.DeserializeFailed", $"XML FatturaPA non leggibile: {Describe(ex)}");
        }
    }

    public async Task<ErrorOr<FatturaElettronicaType>> DeserializeAsync(Stream inputStream)
    {
        // The reader honours a byte-order mark, so UTF-8 files with or without BOM read alike.
        using var reader = new StreamReader(inputStream, Encoding.UTF8, detectEncodingFromByteOrderMarks: true, leaveOpen: true);
        // leaveOpen keeps the caller's stream open after the reader is disposed.
        return Deserialize(await reader.ReadToEndAsync());
    }

    public ErrorOr<Success> Validate(string xmlContent)
    {
        var details = ValidateWithDetails(xmlContent);
        if (details.IsError)
            return details.Errors;

        if (details.Value.IsValid)
            return Result.Success;

        // Each schema event becomes a Validation error carrying its position. When an event has no
        // exception, both positions render empty, as in "Riga , colonna : message".
        return details.Value.Issues
            .Select(i => Error.Validation(
                "InvoiceXml.Schema",
                $"Riga {i.Exception?.LineNumber}, colonna {i.Exception?.LinePosition}: {i.Message}"))
            .ToList();
    }

    public ErrorOr<InvoiceValidationResult> ValidateWithDetails(string xmlContent)
    {
        if (string.IsNullOrWhiteSpace(xmlContent))
            return Error.Validation("InvoiceXml.Empty", "Il contenuto XML è vuoto.");

        XmlSchemaSet schemas;
        try
        {
            schemas = Schemas.Value;
        }
        catch (Exception ex)
        {
            // A missing resource or a schema that fails to compile surfaces here on every call,
            // because the Lazy keeps the first exception.
            return Error.Failure("InvoiceXml.SchemaNotLoaded", $"Schema FatturaPA non caricato: {ex.Message}");
        }

        var result = new InvoiceValidationResult();
        var settings = new XmlReaderSettings
        {
            ValidationType = ValidationType.Schema,
            Schemas = schemas,
            DtdProcessing = DtdProcessing.Prohibit,
        };
        // Warnings are reported to the handler as well as errors. Because a handler is attached,
        // schema errors are collected instead of being thrown, and reading goes on past them.
        settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
        settings.ValidationEventHandler += (_, e) => result.Issues.Add(e);

        try
        {
            using var reader = XmlReader.Create(new StringReader(xmlContent), settings);
            // The loop body is empty on purpose: reading every node to the end is what drives
            // validation.
            while (reader.Read())
            {
            }
        }
        catch (XmlException ex)
        {
            // A document that is not well-formed stops the read and is returned as an error, so a
            // returned result always means the XML parsed to its end.
            return Error.Validation("InvoiceXml.Malformed", $"XML non ben formato (riga {ex.LineNumber}, colonna {ex.LinePosition}): {ex.Message}");
        }

        // Warnings count too: an element the schema does not declare (e.g. a root in another
        // namespace) is only reported as a warning.
        result.IsValid = result.Issues.Count == 0;
        return result;
    }

    private static void Write(FatturaElettronicaType invoice, Stream stream)
    {
        // All three prefixes are declared on the root element, so invoice elements are written
        // with the prefix p rather than in a default namespace.
        var namespaces = new XmlSerializerNamespaces();
        namespaces.Add("p", FatturaNamespace);
        namespaces.Add("ds", "http://www.w3.org/2000/09/xmldsig#");
        namespaces.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");

        using var writer = XmlWriter.Create(stream, new XmlWriterSettings
        {
            Encoding = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false),
            Indent = true,
        });
        Serializer.Serialize(writer, invoice, namespaces);
    }

    private static XmlSchemaSet LoadSchemas()
    {
        // A missing resource throws here, inside the Lazy factory.
        using var stream = typeof(InvoiceXmlService).Assembly.GetManifestResourceStream(SchemaResourceName)
            ?? throw new InvalidOperationException($"Risorsa '{SchemaResourceName}' non trovata nell'assembly.");
        using var reader = XmlReader.Create(stream);
        var set = new XmlSchemaSet();
        set.Add(FatturaNamespace, reader);
        // Compile resolves the set once up front; schema errors throw here and are reported as
        // SchemaNotLoaded.
        set.Compile();
        return set;
    }

    /// <summary>
    /// Only one level of inner exception is added; deeper causes are not shown.
    /// </summary>
    private static string Describe(Exception ex) =>
        ex.InnerException is null ? ex.Message : $"{ex.Message} {ex.InnerException.Message}";
}
