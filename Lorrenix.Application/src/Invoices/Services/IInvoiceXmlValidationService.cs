/*
 * Checks invoice XML text, returning Success or the validation errors.
 */
using ErrorOr;

namespace Lorrenix.Application.Invoices.Services;

public interface IInvoiceXmlValidationService
{
    ErrorOr<Success> Validate(string xmlContent);
}
