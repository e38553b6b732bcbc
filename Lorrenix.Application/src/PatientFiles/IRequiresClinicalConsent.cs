/*
 * Implemented by types that expose a patient's CustomerId through GetPatientCustomerId.
 */
using Lorrenix.Domain.Customers;

namespace Lorrenix.Application.PatientFiles;

public interface IRequiresClinicalConsent
{
    CustomerId GetPatientCustomerId();
}
