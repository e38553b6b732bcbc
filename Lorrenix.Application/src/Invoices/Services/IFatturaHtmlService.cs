/*
 * Converts invoice XML text to an HTML string or an error.
 */
using ErrorOr;

namespace Lorrenix.Application.Invoices.Services;

public interface IFatturaHtmlService
{
    ErrorOr<string> TransformToHtml(string xmlContent);
}
