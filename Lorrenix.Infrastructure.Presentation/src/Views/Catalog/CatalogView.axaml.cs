/*
 * Avalonia user control whose constructor loads and builds its XAML-defined layout.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Catalog
{
    public partial class CatalogView : UserControl
    {
        public CatalogView()
        {
            InitializeComponent(true);
        }
    }
}
