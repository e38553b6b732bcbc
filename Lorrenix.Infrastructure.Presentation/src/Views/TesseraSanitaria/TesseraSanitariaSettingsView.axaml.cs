/*
 * Code-behind of the Tessera Sanitaria settings control; the constructor loads its markup.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.TesseraSanitaria;

public partial class TesseraSanitariaSettingsView : UserControl
{
    public TesseraSanitariaSettingsView()
    {
        InitializeComponent();
    }
}
