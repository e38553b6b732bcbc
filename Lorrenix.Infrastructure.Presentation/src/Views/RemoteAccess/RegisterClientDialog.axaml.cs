using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.RemoteAccess;

/// <summary>
/// Dialog di registrazione nuovo client: form con DeviceName → al submit mostra il token
/// (una sola volta), l'app key e il QR code.
/// </summary>
public partial class RegisterClientDialogView : UserControl
{
    public RegisterClientDialogView()
    {
        // Loads the paired XAML; without this call the dialog renders empty.
        InitializeComponent();
    }
}
