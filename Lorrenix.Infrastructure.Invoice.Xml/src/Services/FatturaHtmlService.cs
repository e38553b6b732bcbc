using ErrorOr;
using Microsoft.Extensions.Logging;
using Lorrenix.Application.Invoices.Services;
using System.Xml;
using System.Xml.Xsl;

namespace Lorrenix.Infrastructure.Invoice.Xml.Services
{
    /// <summary>
    /// Trasforma una fattura XML FatturaPA in HTML applicando il foglio di stile ASSO Software
    /// embedded come risorsa nell'assembly. Stateless: una sola istanza XslCompiledTransform
    /// (pre-compilata al primo accesso) viene riutilizzata su tutte le chiamate.
    ///
    /// Risorsa XSLT: "Lorrenix.Infrastructure.Invoice.Xml.FoglioStileAssoSoftware.xsl".
    /// </summary>
    public sealed class FatturaHtmlService : IFatturaHtmlService
    {
        private const string XslResourceName =
            "Lorrenix.Infrastructure.Invoice.Xml.FoglioStileAssoSoftware.xsl";

        // Lazy<T> garantisce una sola compilazione XSLT per processo lifetime.
        // Se il parsing fallisce (XSL non trovato, errore di schema), il risultato
        // (errore) viene cached e ritornato ad ogni chiamata successiva: niente
        // retry, così un foglio di stile corrotto non degrada le performance.
        private static readonly Lazy<ErrorOr<XslCompiledTransform>> _xsltLazy =
            new(LoadXslt, LazyThreadSafetyMode.ExecutionAndPublication);

        private readonly ILogger<FatturaHtmlService> _logger;

        public FatturaHtmlService(ILogger<FatturaHtmlService> logger)
        {
            _logger = logger;
        }

        public ErrorOr<string> TransformToHtml(string xmlContent)
        {
            if (string.IsNullOrWhiteSpace(xmlContent))
                return Error.Validation(
                    "FatturaHtml.EmptyXml",
                    "Il contenuto XML non può essere vuoto.");

            // Only the first call pays for loading; a failed load is cached too, so every later
            // call returns the same errors without retrying.
            var xsltResult = _xsltLazy.Value;
            if (xsltResult.IsError)
            {
                _logger.LogError("XSLT non caricato: {Errors}",
                    string.Join(", ", xsltResult.Errors.Select(e => e.Description)));
                return xsltResult.Errors;
            }

            try
            {
                var xslt = xsltResult.Value;

                // The XML is read from memory only; an empty or whitespace string never gets here
                // because of the guard above.
                using var reader = XmlReader.Create(new StringReader(xmlContent));
                using var writer = new StringWriter();
                // The null argument list means the stylesheet runs with no external parameters.
                xslt.Transform(reader, null, writer);
                return writer.ToString();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Trasformazione XSLT fallita.");
                // Malformed XML and runtime XSLT errors both become a Failure result, so callers
                // never see an exception.
                return Error.Failure("FatturaHtml.TransformFailed",
                    $"Trasformazione XSLT fallita: {ex.Message}");
            }
        }

        private static ErrorOr<XslCompiledTransform> LoadXslt()
        {
            try
            {
                using var stream = typeof(FatturaHtmlService).Assembly
                    .GetManifestResourceStream(XslResourceName);
                // A missing resource yields NotFound rather than an exception, and that result is
                // cached by the Lazy.
                if (stream is null)
                    return Error.NotFound("FatturaHtml.XslNotFound",
                        $"Risorsa XSLT '{XslResourceName}' non trovata nell'assembly.");

                var xslt = new XslCompiledTransform(enableDebug: false);
                // The document() function and embedded scripts stay disabled, so the stylesheet
                // cannot reach other files or run code.
                var readerSettings = new XsltSettings(enableDocumentFunction: false,
                                                       enableScript: false);

                using var xslReader = XmlReader.Create(stream);
                xslt.Load(xslReader, readerSettings, null);
                return xslt;
            }
            catch (Exception ex)
            {
                return Error.Failure("FatturaHtml.XslLoadFailed",
                    $"Caricamento XSLT fallito: {ex.Message}");
            }
        }
    }
}
