/*
 * Drives the resource management view in a headless window over a real persistence store. A room
 * is created through the view model, then archived and restored with real mouse clicks on its row
 * buttons. Each step waits with UiWait.Until, which runs pending UI jobs between 10 ms polls,
 * until the view model is no longer busy and the space's archived flag has flipped.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Lorrenix.Domain.Modules;
using Lorrenix.Infrastructure.Presentation.ViewModels.Appointments;
using Lorrenix.Infrastructure.Presentation.Views.Appointments;
using Lorrenix.Tests.Persistence;
using Microsoft.Extensions.DependencyInjection;
using Synaptrix;
using static Lorrenix.Tests.UiWait;

namespace Lorrenix.Tests.Views;

/// <summary>
/// The resource management view over a real store: a room created from its form is archived and
/// restored through its row buttons.
/// </summary>
public sealed class ResourceManagementViewTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own host, which Dispose
    /// releases.
    /// </summary>
    private readonly PersistenceHost _host = new();

    public void Dispose() => _host.Dispose();

    /// <summary>A real mouse click at the button's centre, so its command runs only if enabled.</summary>
    private static void Click(Window window, Button button)
    {
        // The point is the centre in the button's own coordinates, e.g. an 80×30 button gives (40,
        // 15), mapped into the window's coordinates where the pointer events are raised.
        var at = button.TranslatePoint(new Point(button.Bounds.Width / 2, button.Bounds.Height / 2), window)!.Value;
        window.MouseDown(at, MouseButton.Left);
        window.MouseUp(at, MouseButton.Left);
        Dispatcher.UIThread.RunJobs();
    }

    [Fact]
    public Task A_room_is_archived_and_restored_from_its_row() => ViewsTestApp.Run(async () =>
    {
        await using var sp = await _host.OpenAsync(enable: LorrenixModule.Appointments);
        var vm = new ResourceManagementViewModel(sp.GetRequiredService<ISender>());
        var view = new ResourceManagementView { DataContext = vm };
        var window = new Window { Width = 1200, Height = 900, Content = view };
        window.Show();
        await Until(() => !vm.IsLoading);

        vm.NewSpaceName = "Studio 1";
        vm.CreateSpaceCommand.Execute(null);
        await Until(() => vm.Spaces.Count == 1 && !vm.IsBusy);

        // Single throws unless exactly one visible button has that tooltip on the row bound to the
        // only space, and nothing here waits, so callers must first wait for the row to be drawn.
        Button RowButton(string tip) => view.GetVisualDescendants().OfType<Button>()
            .Single(b => b.IsEffectivelyVisible && Equals(ToolTip.GetTip(b), tip) && b.DataContext == vm.Spaces.SingleOrDefault());
        await Until(() => view.GetVisualDescendants().OfType<Button>().Any(b => b.IsEffectivelyVisible && Equals(ToolTip.GetTip(b), "Archivia")));
        Click(window, RowButton("Archivia"));
        await Until(() => vm.Spaces.SingleOrDefault()?.IsArchived == true && !vm.IsBusy);

        Dispatcher.UIThread.RunJobs();
        Click(window, RowButton("Ripristina"));
        await Until(() => vm.Spaces.SingleOrDefault()?.IsArchived == false && !vm.IsBusy);
        Assert.Null(vm.ErrorMessage);
        return true;
    });
}
