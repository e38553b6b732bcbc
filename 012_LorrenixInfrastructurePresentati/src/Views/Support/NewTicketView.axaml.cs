using Avalonia;
using Avalonia.Markup.Xaml;
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Support
{
    public class NewTicketView : UserControl {
        public NewTicketView() { InitializeComponent(true); }

        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", 
            "12.0.2.0")]
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }
        }
    }
}
