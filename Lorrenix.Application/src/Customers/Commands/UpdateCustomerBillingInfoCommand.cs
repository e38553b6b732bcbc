/*
 * Defines the command carrying a customer identifier plus optional fiscal code, VAT number, SDI
 * code and PEC address, each defaulting to null.
 */
using ErrorOr;
using Synaptrix;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Customers.ValueObjects;

namespace Lorrenix.Application.Customers.Commands;

public sealed record UpdateCustomerBillingInfoCommand(
    string CustomerId,
    string? FiscalCode = null,
    string? VatNumber = null,
    string? SdiCode = null,
    string? PecAddress = null
) : IRequest<ErrorOr<Updated>>;
