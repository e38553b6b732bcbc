/*
 * Creates a company customer from raw request strings. The handler validates the company name,
 * builds billing info from the optional fiscal code, VAT number, SDI code and PEC address, and
 * creates the Customer with a new id. It then stores the customer through the repository and maps
 * the stored result to a DTO. The first failing step returns its errors, so AddAsync is called
 * only when every value object and the customer itself were created.
 */
using ErrorOr;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Customers.ValueObjects;
using Lorrenix.Application.Customers.DTOs;
using Synaptrix;

namespace Lorrenix.Application.Customers.Commands;

public sealed record CreateCompanyCustomerCommand(
    string CompanyName,
    string? FiscalCode = null,
    string? VatNumber = null,
    string? SdiCode = null,
    string? PecAddress = null) : IRequest<ErrorOr<CustomerDto>>;

internal sealed class CreateCompanyCustomerCommandHandler
    : IRequestHandler<CreateCompanyCustomerCommand, ErrorOr<CustomerDto>>
{
    private readonly ICustomerRepository _repository;

    public CreateCompanyCustomerCommandHandler(ICustomerRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<CustomerDto>> Handle(
        CreateCompanyCustomerCommand request,
        CancellationToken cancellationToken)
    {
        ErrorOr<CompanyName> companyNameResult = CompanyName.Create(request.CompanyName);
        if (companyNameResult.IsError)
            return companyNameResult.Errors;

        BillingInfo? billingInfo = null;
        // Billing info is built only when at least one of the four billing fields is supplied; if
        // all are null, the customer gets null billing info. For example, with only SdiCode set,
        // BillingInfo.Create receives (null, null, sdi, null).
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
                // The VAT number is always validated as an Italian one in this handler.
                ErrorOr<VatNumber> vn = VatNumber.CreateItalian(request.VatNumber);
                if (vn.IsError)
                    return vn.Errors;
                vatNumber = vn.Value;
            }

            // SDI code and PEC address go through as raw strings, so any check on them happens
            // only inside BillingInfo.Create.
            ErrorOr<BillingInfo> billingResult = BillingInfo.Create(
                fiscalCode, vatNumber, request.SdiCode, request.PecAddress);

            if (billingResult.IsError)
                return billingResult.Errors;

            billingInfo = billingResult.Value;
        }

        ErrorOr<Customer> customerResult = Customer.CreateCompany(
            CustomerId.New(),
            companyNameResult.Value,
            billingInfo);

        if (customerResult.IsError)
            return customerResult.Errors;

        ErrorOr<Customer> addResult = await _repository.AddAsync(
            customerResult.Value, cancellationToken);

        if (addResult.IsError)
            return addResult.Errors;

        // Maps the customer returned by the repository, not the locally created instance.
        return CustomerMapper.ToDto(addResult.Value);
    }
}
