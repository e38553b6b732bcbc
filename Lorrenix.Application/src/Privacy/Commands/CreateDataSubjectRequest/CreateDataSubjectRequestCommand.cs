/*
 * Registers a data subject request for an existing customer. The handler parses the customer id as
 * a ULID, loads the customer and accepts only customers of type Person. It then builds the domain
 * entity with a fresh id, adds it through the repository and returns it as a DTO. Each step
 * returns its errors immediately, so nothing is stored unless every check and the domain factory
 * succeed.
 */
using ErrorOr;
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Domain.Privacy;
using Synaptrix;
using System;
using System.Threading;
using System.Threading.Tasks;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Privacy.DataSubjectRequests;

namespace Lorrenix.Application.Privacy.Commands.CreateDataSubjectRequest;

/// <summary>
/// CustomerId arrives as a string and is validated by the handler. ReceivedVia and Notes are
/// optional and passed through unchanged.
/// </summary>
public sealed record CreateDataSubjectRequestCommand(
    string CustomerId,
    DataSubjectRequestType RequestType,
    DateOnly ReceivedOn,
    string? ReceivedVia = null,
    string? Notes = null)
    : IRequest<ErrorOr<DataSubjectRequestDto>>;

internal sealed class CreateDataSubjectRequestCommandHandler
    : IRequestHandler<CreateDataSubjectRequestCommand, ErrorOr<DataSubjectRequestDto>>
{
    private readonly IDataSubjectRequestRepository _repository;
    private readonly ICustomerRepository _customers;

    public CreateDataSubjectRequestCommandHandler(
        IDataSubjectRequestRepository repository,
        ICustomerRepository customers)
    {
        _repository = repository;
        _customers = customers;
    }

    public async ValueTask<ErrorOr<DataSubjectRequestDto>> Handle(
        CreateDataSubjectRequestCommand request,
        CancellationToken cancellationToken)
    {
        if (!Ulid.TryParse(request.CustomerId, out var customerUlid))
        {
            // A string that does not parse as a ULID ends here, before any repository call.
            return Error.Validation("DSR.CustomerId", "CustomerId non valido (ULID atteso).");
        }

        var customerId = new CustomerId(customerUlid);
        var customer = await _customers.GetByIdAsync(customerId, cancellationToken);
        // A missing customer or lookup failure is returned with the repository's own errors.
        if (customer.IsError) return customer.Errors;

        var c = customer.Value;
        // Solo persone fisiche possono presentare richieste DSR (esercizio dei diritti dell'interessato)
        if (c.Type != CustomerType.Person)
        {
            return Error.Validation("DSR.NotPerson", "Solo le persone fisiche possono presentare richieste GDPR.");
        }

        // A customer without a display name gets the placeholder "INTERESSATO" as the name stored
        // on the request.
        var displayName = c.DisplayName ?? "INTERESSATO";

        var entity = DataSubjectRequest.Create(
            DataSubjectRequestId.New(),
            c.Id,
            displayName,
            request.RequestType,
            request.ReceivedOn,
            request.ReceivedVia,
            request.Notes);

        if (entity.IsError) return entity.Errors;

        var created = await _repository.AddAsync(entity.Value, cancellationToken);
        // The stored entity is mapped with today's UTC date as the reference date passed to ToDto.
        return created.IsError ? created.Errors : created.Value.ToDto(DateOnly.FromDateTime(DateTime.UtcNow));
    }
}
