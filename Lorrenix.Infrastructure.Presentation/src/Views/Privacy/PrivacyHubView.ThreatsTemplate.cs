/*
 * Builds a text block whose text is its own data context, passed through a shared converter.
 */
using Avalonia.Controls;
using Lorrenix.Infrastructure.Presentation.ViewModels.Privacy;

namespace Lorrenix.Infrastructure.Presentation.Views.Privacy;

public partial class PrivacyHubView : UserControl
{
    public TextBlock BuildThreatsTemplate()
    {
        var textBlock = new TextBlock();
        // With no path set, the binding reads the whole data context, so the converter receives
        // the item itself.
        textBlock.Bind(TextBlock.TextProperty, new Avalonia.Data.Binding
        {
            Converter = Converters.EnumConverter.Instance
        });
        return textBlock;
    }
}
