/*
 * Request for one document counter, keyed by year and document-type string, answered with a DTO or
 * errors.
 */
using ErrorOr;

using Lorrenix.Application.Companies.DTOs;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Repositories;

using Synaptrix;

namespace Lorrenix.Application.Companies.Queries;

public sealed record GetDocumentCounterQuery(int Year, string DocumentType) : IRequest<ErrorOr<DocumentCounterDto>>;
