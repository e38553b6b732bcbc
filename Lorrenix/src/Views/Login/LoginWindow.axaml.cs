/*
 * Avalonia window that just loads its markup layout when constructed.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Login;

public partial class LoginWindow : Window
{
    public LoginWindow()
    {
        InitializeComponent();
    }
}
