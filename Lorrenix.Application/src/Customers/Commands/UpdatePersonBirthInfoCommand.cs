/*
 * Sets or clears a customer's birth details. The handler loads the customer by ULID and treats
 * gender, date, place and Belfiore code as all-or-nothing. With none given, null is passed to the
 * aggregate to clear birth info. With all four, they are validated into a BirthInfo. A partial set
 * is rejected. The updated customer is then saved through the repository.
 */
using ErrorOr;

using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Customers.ValueObjects;
using Lorrenix.Domain.Repositories;

using Synaptrix;

namespace Lorrenix.Application.Customers.Commands;

public sealed record UpdatePersonBirthInfoCommand(
    string CustomerId,
    string? Gender,
    DateOnly? DateOfBirth,
    string? PlaceOfBirth,
    string? BelfioreCode) : IRequest<ErrorOr<Updated>>;

internal sealed class UpdatePersonBirthInfoCommandHandler
    : IRequestHandler<UpdatePersonBirthInfoCommand, ErrorOr<Updated>>
{
    private readonly ICustomerRepository _repository;

    public UpdatePersonBirthInfoCommandHandler(ICustomerRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<Updated>> Handle(
        UpdatePersonBirthInfoCommand request,
        CancellationToken cancellationToken)
    {
        if (!Ulid.TryParse(request.CustomerId, out var ulid))
            return Error.Validation("Customer.Id", "Identificativo cliente non valido.");

        var customerId = new CustomerId(ulid);

        var customerResult = await _repository.GetByIdAsync(customerId, cancellationToken);

        if (customerResult.IsError)
            return customerResult.Errors;

        var customer = customerResult.Value;

        BirthInfo? birthInfo = null;

        // Example: a request with only DateOfBirth set makes hasAny true, then fails the
        // completeness check below with the Customer.BirthInfo validation error before any
        // parsing.
        var hasAny = request.Gender is not null
            || request.DateOfBirth is not null
            || request.PlaceOfBirth is not null
            || request.BelfioreCode is not null;

        if (hasAny)
        {
            if (request.Gender is null
                || request.DateOfBirth is null
                || request.PlaceOfBirth is null
                || request.BelfioreCode is null)
            {
                return Error.Validation(
                    "Customer.BirthInfo",
                    "Per impostare i dati di nascita occorre fornire sesso, data, comune e codice Belfiore.");
            }

            // This overload has no ignoreCase argument, so the text must match a Gender member
            // name with exact casing.
            if (!Enum.TryParse<Gender>(request.Gender, out var gender))
            {
                return Error.Validation(
                    "Customer.Gender",
                    "Sesso non valido: " + request.Gender);
            }

            // DateOfBirth.Value cannot throw here because the completeness check above has already
            // returned for a null date.
            var birthResult = BirthInfo.Create(
                request.DateOfBirth.Value,
                request.PlaceOfBirth,
                request.BelfioreCode,
                gender);

            if (birthResult.IsError)
                return birthResult.Errors;

            birthInfo = birthResult.Value;
        }

        var updateResult = customer.UpdateBirthInfo(birthInfo);

        if (updateResult.IsError)
            return updateResult.Errors;

        return await _repository.UpdateAsync(customer, cancellationToken);
    }
}
