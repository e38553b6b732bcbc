/*
 * Avalonia code-behind that loads this user control's layout from its XAML.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Appointments;

public partial class RecordOutcomeDialogView : UserControl
{
    public RecordOutcomeDialogView()
    {
        InitializeComponent();
    }
}
