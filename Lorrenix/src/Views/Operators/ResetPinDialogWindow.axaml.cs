/*
 * Avalonia window; its constructor only loads the markup layout.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Operators;

public partial class ResetPinDialogWindow : Window
{
    public ResetPinDialogWindow()
    {
        InitializeComponent();
    }
}
