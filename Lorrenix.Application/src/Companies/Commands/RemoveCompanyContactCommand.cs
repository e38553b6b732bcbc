/*
 * Request carrying a contact's type and value as text, resolving to a company DTO or errors.
 */
using ErrorOr;
using Lorrenix.Application.Companies.DTOs;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Companies.ValueObjects;
using Synaptrix;

namespace Lorrenix.Application.Companies.Commands;

public sealed record RemoveCompanyContactCommand(string Type, string Value)
    : IRequest<ErrorOr<CompanyDto>>;
