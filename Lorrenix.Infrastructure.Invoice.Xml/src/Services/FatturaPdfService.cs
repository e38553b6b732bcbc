using ErrorOr;
using Lorrenix.Application.Invoices.Pdf;
using Lorrenix.Application.Invoices.Services;

namespace Lorrenix.Infrastructure.Invoice.Xml.Services
{
    /// <summary>
    /// Implementazione del servizio PDF che orchestra i template registrati.
    /// Seleziona il template per nome (default = template chiamato "default") e delega il
    /// rendering al template. Stateless: i template sono singleton DI.
    /// </summary>
    public sealed class FatturaPdfService : IFatturaPdfService
    {
        private readonly IReadOnlyList<IFatturaPdfTemplate> _templates;

        public FatturaPdfService(IEnumerable<IFatturaPdfTemplate> templates)
        {
            // The sequence is copied once so later lookups do not re-enumerate the injected
            // collection.
            _templates = templates.ToList();
        }

        public ErrorOr<byte[]> Generate(FatturaPdfContext context, string? templateName = null)
        {
            if (_templates.Count == 0)
                return Error.NotFound("Pdf.NoTemplate", "Nessun template PDF registrato.");

            // An unknown name falls back to "default", and if no template carries that name, First
            // throws here, outside the try, even when other templates exist.
            IFatturaPdfTemplate template = templateName is null
                ? _templates.First(t => t.Name == "default")
                : _templates.FirstOrDefault(t => t.Name == templateName)
                  ?? _templates.First(t => t.Name == "default");

            try
            {
                // Exceptions from any template are turned into a Failure result with the exception
                // message.
                return template.Render(context);
            }
            catch (Exception ex)
            {
                return Error.Failure("Pdf.RenderFailed",
                    "Errore durante la generazione del PDF: " + ex.Message);
            }
        }
    }
}
