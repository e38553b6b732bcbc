using System.Xml.Schema;

namespace Lorrenix.Infrastructure.Invoice.Xml.Services
{
    /// <summary>
    /// Esito della validazione XSD di una fattura XML FatturaPA.
    /// </summary>
    public class InvoiceValidationResult
    {
        /// <summary>
        /// Settable only inside this assembly, so only the validating code decides the outcome.
        /// </summary>
        public bool IsValid { get; internal set; }
        /// <summary>
        /// Starts empty and is filled in place; the list instance is never replaced.
        /// </summary>
        public List<ValidationEventArgs> Issues { get; } = [];
    }
}
