using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;

namespace Lorrenix.Infrastructure.Presentation.Views.Operators
{
    public partial class ChangePinWindow : Window
    {
        public ChangePinWindow()
        {
            InitializeComponent();
        }
    }
}
