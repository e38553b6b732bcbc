/*
 * Tests the lifecycle and change tracking of PatientClinicalProfile. A file opens in Draft, its
 * first real change makes it Active, each changed component adds a history record, and closing and
 * then archiving end the cycle. ApplyChanges receives a whole ClinicalComponents bundle and
 * compares it with the stored one. The tests therefore build each bundle from
 * ClinicalComponents.Empty with a single component set.
 */
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Operators;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.PatientFiles.Components;

namespace Lorrenix.Tests.Domain;

public class PatientFileRulesTests
{
    private static readonly OperatorId Op = OperatorId.New();

    /// <summary>
    /// Opens a new file for the osteopathy profile with fresh ids. Every test starts from this
    /// Draft file.
    /// </summary>
    private static PatientClinicalProfile Opened() =>
        PatientClinicalProfile.Open(PatientClinicalProfileId.New(), CustomerId.New(), Op, ProfessionalProfile.Osteopata).Value;

    [Fact]
    public void First_change_activates_the_file_and_records_what_was_set()
    {
        var file = Opened();
        var allergies = new AllergieIntolleranze([new AllergyItem("Lattice", AllergyCategory.Other)]);

        var changed = file.ApplyChanges(ClinicalComponents.Empty with { AllergieIntolleranze = allergies }, Op);

        // ApplyChanges returns the codes of the components that differed, which here is only the
        // allergy component.
        Assert.Equal([AnamnesisComponentCode.AllergieIntolleranze], changed.Value);
        Assert.Equal(PatientFileLifecycleStatus.Active, file.Status);
        Assert.Same(allergies, file.Components.AllergieIntolleranze);
        var record = Assert.Single(file.History);
        Assert.Equal(ComponentChangeKind.Set, record.ChangeKind);
        // A Set record on a component that was empty before carries no previous snapshot.
        Assert.Null(record.PreviousSnapshotJson);
    }

    [Fact]
    public void Clearing_a_section_keeps_its_previous_content()
    {
        var file = Opened();
        file.ApplyChanges(ClinicalComponents.Empty with { SintomiAssociati = new SintomiAssociati(Nausea: true) }, Op);

        // Passing Empty removes the section set above. The removal is recorded as Cleared, with
        // the old content serialized as JSON.
        file.ApplyChanges(ClinicalComponents.Empty, Op);

        var cleared = file.History[^1];
        Assert.Equal(ComponentChangeKind.Cleared, cleared.ChangeKind);
        Assert.Contains("\"Nausea\":true", cleared.PreviousSnapshotJson);
    }

    [Fact]
    public void Equal_bundle_changes_nothing_and_draft_stays_draft()
    {
        var file = Opened();
        // An empty bundle applied to an empty file changes nothing, and the file stays in Draft.
        Assert.Empty(file.ApplyChanges(ClinicalComponents.Empty with { }, Op).Value);
        Assert.Equal(PatientFileLifecycleStatus.Draft, file.Status);

        file.ApplyChanges(ClinicalComponents.Empty with { SintomiAssociati = new SintomiAssociati() }, Op);
        // A new SintomiAssociati instance that equals the stored one reports no change, so
        // components are compared by value. The history keeps only the first record.
        Assert.Empty(file.ApplyChanges(file.Components with { SintomiAssociati = new SintomiAssociati() }, Op).Value);
        Assert.Single(file.History);
    }

    [Fact]
    public void Closed_file_refuses_changes_and_only_closed_files_are_archived()
    {
        var file = Opened();
        Assert.True(file.Archive().IsError);

        file.Close();
        var closedAt = file.ClosedAt;
        // A second Close succeeds and does not move ClosedAt.
        Assert.False(file.Close().IsError);
        Assert.Equal(closedAt, file.ClosedAt);
        Assert.Equal("PatientClinicalProfile.NotWritable",
            file.ApplyChanges(ClinicalComponents.Empty with { SintomiAssociati = new SintomiAssociati() }, Op).FirstError.Code);
        Assert.True(file.Activate().IsError);

        // Archive was refused while the file was in Draft and succeeds once it is closed. After
        // that, Close is refused.
        Assert.False(file.Archive().IsError);
        Assert.True(file.Close().IsError);
    }
}
