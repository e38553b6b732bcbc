using Avalonia.Controls;
using Lorrenix.Infrastructure.Presentation.ViewModels.Appointments;

namespace Lorrenix.Infrastructure.Presentation.Views.Appointments;

/// <summary>
/// Weekly appointment planner — agenda on the left, detail panel on the right,
/// week navigation in the header.
/// </summary>
public partial class WeeklyPlannerView : UserControl
{
    public WeeklyPlannerView()
    {
        InitializeComponent();

        // Runs each time the view is attached to the visual tree, so InitializeAsync can run
        // again.
        Loaded += async (_, _) =>
        {
            // A null or other DataContext skips loading.
            if (DataContext is WeeklyPlannerViewModel vm)
                await vm.InitializeAsync();
        };
    }
}
