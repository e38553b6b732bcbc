using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Lorrenix.Infrastructure.Presentation.Views.Help;

public partial class HelpView : UserControl
{
    public HelpView()
    {
        InitializeComponent();
    }
}
