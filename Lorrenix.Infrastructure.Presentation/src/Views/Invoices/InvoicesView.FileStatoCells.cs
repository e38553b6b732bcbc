/*
 * Builds two identical text blocks that show the FileStato value of whatever data context they sit
 * in, for a grid cell and a display view.
 */
namespace Lorrenix.Infrastructure.Presentation.Views.Invoices;
using Avalonia.Controls;
using Avalonia.Data;

public partial class InvoicesView : UserControl
{
    // File Stato cell template
    private static TextBlock BuildFileStatoCell()
    {
        var textBlock = new TextBlock();
        // The path resolves against the inherited DataContext, so the text follows the row's item.
        textBlock.Bind(TextBlock.TextProperty, new Binding("FileStato"));
        return textBlock;
    }

    private static TextBlock BuildFileStatoDisplay()
    {
        var textBlock = new TextBlock();
        textBlock.Bind(TextBlock.TextProperty, new Binding("FileStato"));
        return textBlock;
    }
}
