using Avalonia;
using Avalonia.Markup.Xaml;
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Support
{
    public partial class NewTicketView : UserControl {
        public NewTicketView() { InitializeComponent(true); }
    }
}
