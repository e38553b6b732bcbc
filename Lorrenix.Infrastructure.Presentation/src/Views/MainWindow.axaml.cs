/*
 * Declares the main window, whose layout comes from its markup file.
 */
using Avalonia.Controls;
using Avalonia.Input;

namespace Lorrenix.Infrastructure.Presentation.Views;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        // Builds the controls declared in the markup; they don't exist before this call.
        InitializeComponent();
    }
}
