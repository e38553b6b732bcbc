/*
 * Avalonia user control whose code-behind only loads its XAML-defined layout.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Appointments;

public partial class AppointmentEditView : UserControl
{
	public AppointmentEditView()
	{
		// Builds the control's visual tree from its paired .axaml markup.
		InitializeComponent();
	}
}
