/*
 * Stores privacy signature requests and finds them by internal id, by external request id, by
 * customer, as pending, or all together.
 */
using ErrorOr;
using Lorrenix.Domain.Customers;

namespace Lorrenix.Domain.Privacy.ESignature;

public interface IPrivacySignatureRequestRepository
{
    /// <summary>
    /// AddAsync returns the stored request inside ErrorOr, while UpdateAsync returns only Success.
    /// </summary>
    Task<ErrorOr<PrivacySignatureRequest>> AddAsync(PrivacySignatureRequest request, CancellationToken ct = default);

    Task<ErrorOr<Success>> UpdateAsync(PrivacySignatureRequest request, CancellationToken ct = default);

    Task<PrivacySignatureRequest> GetByIdAsync(PrivacySignatureRequestId id, CancellationToken ct = default);

    /// <summary>
    /// Looks up by externalRequestId, a string kept separate from PrivacySignatureRequestId.
    /// </summary>
    Task<PrivacySignatureRequest> GetByExternalIdAsync(string externalRequestId, CancellationToken ct = default);

    Task<IReadOnlyList<PrivacySignatureRequest>> GetByCustomerAsync(
        CustomerId customerId,
        CancellationToken ct = default);

    Task<IReadOnlyList<PrivacySignatureRequest>> GetPendingAsync(CancellationToken ct = default);

    Task<IReadOnlyList<PrivacySignatureRequest>> GetAllAsync(CancellationToken ct = default);
}
