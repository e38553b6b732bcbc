/*
 * Clinical profile repository adding a lookup of one customer's profile for a given
 * ProfessionalProfile, and lists per operator or per customer.
 */
using ErrorOr;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Operators;
using Lorrenix.Domain.Repositories;

namespace Lorrenix.Domain.PatientFiles;

public interface IPatientClinicalProfileRepository : IRepository<PatientClinicalProfileId, PatientClinicalProfile>
{
    /// <summary>
    /// Returns a single profile for the pair, so this lookup tells a customer's profiles apart by
    /// profession.
    /// </summary>
    Task<ErrorOr<PatientClinicalProfile>> GetByCustomerAndProfileAsync(
        CustomerId customerId,
        ProfessionalProfile profile,
        CancellationToken cancellationToken = default);

    Task<ErrorOr<IReadOnlyList<PatientClinicalProfile>>> ListForOperatorAsync(
        OperatorId operatorId,
        CancellationToken cancellationToken = default);

    Task<ErrorOr<IReadOnlyList<PatientClinicalProfile>>> ListForCustomerAsync(
        CustomerId customerId,
        CancellationToken cancellationToken = default);
}
