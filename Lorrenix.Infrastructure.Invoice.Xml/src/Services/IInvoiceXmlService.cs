namespace Lorrenix.Infrastructure.Invoice.Xml.Services;

using ErrorOr;
using Lorrenix.Infrastructure.Invoice.Xml.Models;
using System.IO;
using System.Threading.Tasks;

/// <summary>
/// Converts FatturaElettronicaType to and from XML text or a stream the caller supplies. Every
/// member returns an ErrorOr result, so callers must check for errors before using the value.
/// </summary>
public interface IInvoiceXmlService
{
    /// <summary>
    /// Serializes an invoice to XML string (synchronous)
    /// </summary>
    ErrorOr<string> Serialize(FatturaElettronicaType invoice);

    /// <summary>
    /// Serializes an invoice to XML stream (asynchronous)
    /// </summary>
    Task<ErrorOr<Success>> SerializeAsync(FatturaElettronicaType invoice, Stream outputStream);

    /// <summary>
    /// Deserializes XML string to invoice object (synchronous)
    /// </summary>
    ErrorOr<FatturaElettronicaType> Deserialize(string xmlContent);

    /// <summary>
    /// Deserializes XML stream to invoice object (asynchronous)
    /// </summary>
    Task<ErrorOr<FatturaElettronicaType>> DeserializeAsync(Stream inputStream);

    /// <summary>
    /// Validates XML against SDI schema (synchronous)
    /// </summary>
    ErrorOr<Success> Validate(string xmlContent);

    /// <summary>
    /// Validates XML against SDI schema with detailed results (synchronous)
    /// </summary>
    ErrorOr<InvoiceValidationResult> ValidateWithDetails(string xmlContent);
}
