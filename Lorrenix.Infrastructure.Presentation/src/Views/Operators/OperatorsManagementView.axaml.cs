/*
 * Avalonia user control code-behind whose constructor loads the layout defined in its markup.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Operators;

public partial class OperatorsManagementView : UserControl
{
	public OperatorsManagementView() => InitializeComponent();
}
