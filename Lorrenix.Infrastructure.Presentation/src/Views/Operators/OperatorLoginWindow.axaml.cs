/*
 * Avalonia window code-behind whose constructor builds the window from its AXAML markup.
 */
using Avalonia.Controls;
using Avalonia.Input;

namespace Lorrenix.Infrastructure.Presentation.Views.Operators;

public partial class OperatorLoginWindow : Window
{
    public OperatorLoginWindow()
    {
        InitializeComponent();
    }
}
