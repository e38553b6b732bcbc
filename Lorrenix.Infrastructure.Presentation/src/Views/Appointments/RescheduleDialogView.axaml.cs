/*
 * Avalonia view whose layout comes from its XAML through InitializeComponent.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Appointments;

public partial class RescheduleDialogView : UserControl
{
    public RescheduleDialogView()
    {
        InitializeComponent();
    }
}
