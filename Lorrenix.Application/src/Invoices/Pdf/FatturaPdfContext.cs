/*
 * Bundles one invoice DTO and one company DTO into a single immutable value.
 */
using Lorrenix.Application.Companies.DTOs;
using Lorrenix.Application.Invoices.DTOs;

namespace Lorrenix.Application.Invoices.Pdf;

public sealed record FatturaPdfContext(InvoiceDto Invoice, CompanyDto Company);
