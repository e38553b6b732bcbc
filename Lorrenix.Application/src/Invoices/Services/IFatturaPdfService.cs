/*
 * Generates PDF bytes from a context, optionally naming a template, or returns an error.
 */
using ErrorOr;
using Lorrenix.Application.Invoices.Pdf;

namespace Lorrenix.Application.Invoices.Services;

public interface IFatturaPdfService
{
    ErrorOr<byte[]> Generate(FatturaPdfContext context, string? templateName = null);
}
