/*
 * Opens three views headless, each inside its own Window, over a real PersistenceHost store. The
 * views are the patient file detail for every ProfessionalProfile, the privacy hub, and the weekly
 * planner. Show puts the view in a 1400 × 900 window and runs dispatcher jobs, so the view is laid
 * out before its visual tree is searched. The patient file test drives its view model directly.
 * The privacy and planner tests enable the modules they need and wait with Until for asynchronous
 * loads.
 */
using Avalonia.Controls;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Lorrenix.Application.Appointments.Commands.CreateAppointment;
using Lorrenix.Application.PatientFiles.DTOs;
using Lorrenix.Domain.Modules;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Infrastructure.Invoice.Folder;
using Lorrenix.Infrastructure.Presentation.ViewModels.Appointments;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;
using Lorrenix.Infrastructure.Presentation.ViewModels.Privacy;
using Lorrenix.Infrastructure.Presentation.Views.Appointments;
using Lorrenix.Infrastructure.Presentation.Views.PatientFiles;
using Lorrenix.Infrastructure.Presentation.Views.Privacy;
using Lorrenix.Tests.Persistence;
using Microsoft.Extensions.DependencyInjection;
using NSubstitute;
using Synaptrix;
using static Lorrenix.Tests.UiWait;

namespace Lorrenix.Tests.Views;

/// <summary>
/// The patient file detail, privacy hub and weekly planner views opened headless on their view
/// models, over a real store.
/// </summary>
public sealed class PatientPrivacyAppointmentViewsTests : IDisposable
{
    private readonly PersistenceHost _host = new();

    public void Dispose() => _host.Dispose();

    private static Window Show(Control view)
    {
        var window = new Window { Width = 1400, Height = 900, Content = view };
        window.Show();
        Dispatcher.UIThread.RunJobs();
        return window;
    }

    [Fact]
    public Task The_patient_file_detail_shows_every_section_of_each_profile() => ViewsTestApp.Run(async () =>
    {
        await using var sp = await _host.OpenAsync();
        // Each profile value gets its own detail view and window; the window is closed before the
        // next profile is tried.
        foreach (var profile in Enum.GetValues<ProfessionalProfile>())
        {
            // The file is Active, has empty clinical components and no entries, and uses fresh
            // random ids. The sidebar therefore depends only on the profile.
            var dto = new PatientFileDto(Ulid.NewUlid().ToString(), Ulid.NewUlid().ToString(), Guid.NewGuid(), profile,
                PatientFileLifecycleStatus.Active, DateTimeOffset.Now, null, null, DateTimeOffset.Now, null,
                ClinicalComponents.Empty, []);
            // The storage provider accessor is an NSubstitute substitute, since no file picker is
            // used here.
            var vm = new PatientFileDetailViewModel(sp.GetRequiredService<ISender>(), Substitute.For<IStorageProviderAccessor>(),
                dto, "Anna Rossi", []);
            var view = new PatientFileDetailView { DataContext = vm };
            var window = Show(view);

            // The first ListBox is taken as the sidebar; it must have as many items as the view
            // model's Sidebar.
            var sidebar = view.GetVisualDescendants().OfType<ListBox>().First();
            Assert.Equal(vm.Sidebar.Count, sidebar.ItemCount);
            foreach (var item in vm.Sidebar)
            {
                // Selecting an item sets ActiveEditor, and running the dispatcher jobs updates the
                // view.
                vm.SelectComponentCommand.Execute(item);
                Dispatcher.UIThread.RunJobs();
                // The host is the one ContentControl whose Content is the same object as the
                // active editor.
                var host = view.GetVisualDescendants().OfType<ContentControl>().Single(c => ReferenceEquals(c.Content, vm.ActiveEditor));
                // A section without a template would show the editor's type name in a TextBlock.
                Assert.IsNotType<TextBlock>(host.Presenter!.Child);
            }
            window.Close();
        }
        return true;
    });

    [Fact]
    public Task The_privacy_hub_opens_on_its_tabs_with_their_view_models() => ViewsTestApp.Run(async () =>
    {
        // The test enables Operators and DataPrivacy for the privacy hub.
        await using var sp = await _host.OpenAsync(enable: [LorrenixModule.Operators, LorrenixModule.DataPrivacy]);
        var vm = new PrivacyHubViewModel(sp.GetRequiredService<ISender>());
        var view = new PrivacyHubView { DataContext = vm };
        Show(view);

        var tabs = view.GetVisualDescendants().OfType<TabControl>().Single();
        // The hub has four tabs. Setting SelectedTab to 2 selects the third one, whose content
        // must be bound to TreatmentRecords.
        Assert.Equal(4, tabs.ItemCount);
        vm.SelectedTab = 2;
        Dispatcher.UIThread.RunJobs();
        Assert.Same(vm.TreatmentRecords, ((Control)((TabItem)tabs.SelectedItem!).Content!).DataContext);
        // The consent and audit log tabs load asynchronously. Once both are done, consent must
        // have no error.
        await Until(() => !vm.Consent.IsLoading && !vm.AuditLog.IsLoading);
        Assert.Null(vm.Consent.ErrorMessage);
        return true;
    });

    [Fact]
    public Task The_weekly_planner_shows_an_appointment_of_this_week() => ViewsTestApp.Run(async () =>
    {
        await using var sp = await _host.OpenAsync(enable: LorrenixModule.Appointments);
        var sender = sp.GetRequiredService<ISender>();
        // Today at 10:00 local time always falls in the current week, which the planner opens on.
        var start = new DateTimeOffset(DateTime.Today.AddHours(10));
        var created = await sender.Send(new CreateAppointmentCommand("Mario Bianchi", null, null, null, null,
            start, start.AddHours(1), null, null, []));
        Assert.False(created.IsError);

        var vm = new WeeklyPlannerViewModel(sender);
        var view = new WeeklyPlannerView { DataContext = vm };
        Show(view);

        // The planner loads on its own, so the test waits until the appointment's name is
        // rendered.
        await Until(() => view.GetVisualDescendants().OfType<TextBlock>().Any(t => t.Text == "Mario Bianchi"));
        return true;
    });
}
