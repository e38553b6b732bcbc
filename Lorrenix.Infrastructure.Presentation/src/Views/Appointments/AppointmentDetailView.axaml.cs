/*
 * Avalonia code-behind for a user control that loads its markup-defined layout when constructed.
 */
using Avalonia.Controls;
namespace Lorrenix.Infrastructure.Presentation.Views.Appointments;
public partial class AppointmentDetailView : UserControl
{
    public AppointmentDetailView() { InitializeComponent(); }
}
