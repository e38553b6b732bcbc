using Avalonia.Markup.Xaml;
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Operators;

public class OperatorsManagementView : UserControl
{
	public OperatorsManagementView() => InitializeComponent();

	/// <summary>
	/// Passing false skips loading the markup; the constructor always loads it.
	/// </summary>
	public void InitializeComponent(bool loadXaml = true)
	{
		if (loadXaml)
			AvaloniaXamlLoader.Load(this);
	}
}
