/*
 * Creates a person customer from raw request fields. The handler validates the name, builds
 * optional birth info and billing info, creates the Customer with a new id, stores it through the
 * repository, and returns it as a DTO. The first failing step returns its errors, so AddAsync runs
 * only after all value objects are valid. The command also describes how it is audited: it reports
 * a fixed CustomerCreated action and derives the audit target from the handler's response.
 */
using ErrorOr;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Customers.ValueObjects;
using Lorrenix.Domain.Privacy;
using Lorrenix.Application.Customers.DTOs;
using Lorrenix.Application.Privacy;
using Synaptrix;

namespace Lorrenix.Application.Customers.Commands;

public sealed record CreatePersonCustomerCommand(
    string FirstName,
    string LastName,
    string? Gender = null,
    DateOnly? DateOfBirth = null,
    string? PlaceOfBirth = null,
    string? BelfioreCode = null,
    string? FiscalCode = null,
    string? VatNumber = null,
    string? SdiCode = null,
    string? PecAddress = null) : IRequest<ErrorOr<CustomerDto>>, IAuditableRequest<ErrorOr<CustomerDto>>
{
    /// <summary>
    /// Every instance reports the same action, whatever its field values.
    /// </summary>
    public AuditActionType Action => AuditActionType.CustomerCreated;

    /// <summary>
    /// Works only from the response. It returns null when the response is an error, when the DTO is
    /// not a Person, or when its Id does not parse as a ULID. Otherwise the target is built from
    /// that id and the display name.
    /// </summary>
    public AuditTarget? ResolveTarget(ErrorOr<CustomerDto> response)
    {
        if (response.IsError)
            return null;

        CustomerDto dto = response.Value;
        if (dto.Type != CustomerType.Person)
            return null;

        if (!Ulid.TryParse(dto.Id, out Ulid ulid))
            return null;

        return new AuditTarget(new CustomerId(ulid), dto.DisplayName);
    }
}

internal sealed class CreatePersonCustomerCommandHandler
    : IRequestHandler<CreatePersonCustomerCommand, ErrorOr<CustomerDto>>
{
    private readonly ICustomerRepository _repository;

    public CreatePersonCustomerCommandHandler(ICustomerRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<CustomerDto>> Handle(
        CreatePersonCustomerCommand request,
        CancellationToken cancellationToken)
    {
        ErrorOr<PersonName> nameResult = PersonName.Create(request.FirstName, request.LastName);
        if (nameResult.IsError)
            return nameResult.Errors;

        BirthInfo? birthInfo = null;
        // Birth info is built only when Gender, DateOfBirth, PlaceOfBirth and BelfioreCode are all
        // non-null. If any one is missing, the others are dropped without an error. For example, a
        // gender with no Belfiore code yields a customer with null birth info.
        if (request.Gender is not null)
        {
            if (request.DateOfBirth is not null && request.PlaceOfBirth is not null && request.BelfioreCode is not null)
            {
                // Enum.TryParse without ignoreCase matches member names case-sensitively and also
                // accepts numeric text.
                if (!Enum.TryParse<Gender>(request.Gender, out Gender gender))
                    return Error.Validation(
                        code: "Customer.Gender",
                        description: $"Sesso non valido: {request.Gender}");

                // DateOfBirth.Value cannot throw here because the enclosing condition already
                // checked it for null.
                ErrorOr<BirthInfo> birthResult = BirthInfo.Create(
                    request.DateOfBirth.Value,
                    request.PlaceOfBirth,
                    request.BelfioreCode,
                    gender);

                if (birthResult.IsError)
                    return birthResult.Errors;

                birthInfo = birthResult.Value;
            }
        }

        BillingInfo? billingInfo = null;
        // Billing info follows the same rule as for companies: it is built only if at least one of
        // the four fields is present, and the VAT number is validated as Italian.
        if (request.FiscalCode is not null || request.VatNumber is not null
            || request.SdiCode is not null || request.PecAddress is not null)
        {
            FiscalCode? fiscalCode = null;
            if (request.FiscalCode is not null)
            {
                ErrorOr<FiscalCode> fc = FiscalCode.Create(request.FiscalCode);
                if (fc.IsError)
                    return fc.Errors;
                fiscalCode = fc.Value;
            }

            VatNumber? vatNumber = null;
            if (request.VatNumber is not null)
            {
                ErrorOr<VatNumber> vn = VatNumber.CreateItalian(request.VatNumber);
                if (vn.IsError)
                    return vn.Errors;
                vatNumber = vn.Value;
            }

            ErrorOr<BillingInfo> billingResult = BillingInfo.Create(
                fiscalCode, vatNumber, request.SdiCode, request.PecAddress);

            if (billingResult.IsError)
                return billingResult.Errors;

            billingInfo = billingResult.Value;
        }

        // Both birthInfo and billingInfo may be null at this point; CreatePerson receives them as
        // they are.
        ErrorOr<Customer> customerResult = Customer.CreatePerson(
            CustomerId.New(),
            nameResult.Value,
            birthInfo,
            billingInfo);

        if (customerResult.IsError)
            return customerResult.Errors;

        ErrorOr<Customer> addResult = await _repository.AddAsync(
            customerResult.Value, cancellationToken);

        if (addResult.IsError)
            return addResult.Errors;

        // The returned DTO's Id, Type and DisplayName are the fields that ResolveTarget reads.
        return CustomerMapper.ToDto(addResult.Value);
    }
}
