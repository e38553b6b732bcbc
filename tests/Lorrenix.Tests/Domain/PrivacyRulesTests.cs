/*
 * Tests the privacy aggregates. It covers the response deadline of a data subject request and
 * which statuses close it, the one-way states of an e-signature request, and the rule that a
 * consent record needs at least one decision. Each test builds its own aggregate through the
 * Create factories, so no state is shared between tests.
 */
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Privacy;
using Lorrenix.Domain.Privacy.Consents;
using Lorrenix.Domain.Privacy.DataSubjectRequests;
using Lorrenix.Domain.Privacy.ESignature;

namespace Lorrenix.Tests.Domain;

public class PrivacyRulesTests
{
    /// <summary>
    /// Every request here is an Access request with one fixed receipt day, and the deadline
    /// assertions count from that day.
    /// </summary>
    private static DataSubjectRequest Request() =>
        DataSubjectRequest.Create(DataSubjectRequestId.New(), CustomerId.New(), "Mario Rossi",
            DataSubjectRequestType.Access, new DateOnly(2025, 3, 15)).Value;

    [Fact]
    public void Deadline_is_one_month_and_extension_gives_three_from_receipt()
    {
        var request = Request();
        // Without an extension, the deadline falls one month after receipt, on the same day of the
        // month.
        Assert.Equal(new DateOnly(2025, 4, 15), request.ResponseDeadline);

        request.ExtendDeadline();
        request.ExtendDeadline();
        // After two calls, the deadline is three months after the receipt day.
        Assert.Equal(new DateOnly(2025, 6, 15), request.ResponseDeadline);
    }

    [Fact]
    public void Completed_request_is_locked()
    {
        var request = Request();
        // Completed closes the request and sets ClosedOn. After that, a status update fails with
        // DSR.Closed and ExtendDeadline is refused.
        Assert.False(request.UpdateStatus(DataSubjectRequestStatus.Completed, Guid.NewGuid()).IsError);

        Assert.NotNull(request.ClosedOn);
        Assert.Equal("DSR.Closed", request.UpdateStatus(DataSubjectRequestStatus.InProgress, Guid.NewGuid()).FirstError.Code);
        Assert.True(request.ExtendDeadline().IsError);
    }

    [Fact]
    public void Restricted_sets_closed_on_but_stays_updatable()
    {
        var request = Request();
        // Restricted also sets ClosedOn, but unlike Completed it still accepts a later status
        // update. The note given here survives that later update, which passes no note.
        request.UpdateStatus(DataSubjectRequestStatus.Restricted, Guid.NewGuid(), "limitato");

        Assert.NotNull(request.ClosedOn);
        Assert.False(request.UpdateStatus(DataSubjectRequestStatus.InProgress, Guid.NewGuid()).IsError);
        Assert.Equal("limitato", request.Notes);
    }

    [Fact]
    public void Signature_request_leaves_pending_only_once()
    {
        // The external id is padded with spaces. A blank signing URL makes Create fail.
        var request = PrivacySignatureRequest.Create(PrivacySignatureRequestId.New(), CustomerId.New(), " ext-1 ", "https://sign.local/x").Value;
        Assert.True(PrivacySignatureRequest.Create(PrivacySignatureRequestId.New(), CustomerId.New(), "ext", " ").IsError);

        // Once Complete succeeds, both Cancel and MarkExpired are refused and the status stays
        // Completed.
        Assert.False(request.Complete("/docs/signed.pdf").IsError);
        Assert.NotNull(request.CompletedAt);
        Assert.True(request.Cancel().IsError);
        Assert.True(request.MarkExpired().IsError);
        Assert.Equal(PrivacySignatureStatus.Completed, request.Status);
    }

    [Fact]
    public void Consent_record_needs_at_least_one_decision()
    {
        // An empty list of decisions fails with the ConsentRecord.Decisions code.
        Assert.Equal("ConsentRecord.Decisions",
            ConsentRecord.Create(ConsentRecordId.New(), CustomerId.New(), "Appointment", []).FirstError.Code);

        var decision = ConsentDecision.Create(ConsentItemId.New(), ConsentTreatmentCategory.ClinicalFile, "  Dati sanitari ", true).Value;
        // The context type and the decision title are both stored trimmed.
        var record = ConsentRecord.Create(ConsentRecordId.New(), CustomerId.New(), " Appointment ", [decision]).Value;
        Assert.Equal("Appointment", record.ContextType);
        Assert.Equal("Dati sanitari", Assert.Single(record.Decisions).ItemTitle);
    }
}
