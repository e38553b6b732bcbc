/*
 * Creates a TextBlock whose Text shows the Name of its data context, returned as an untyped
 * object.
 */
using System;
using Avalonia.Controls;
using Avalonia.Data;

namespace Lorrenix.Infrastructure.Presentation.Views.Invoices;

public partial class InvoicesView : UserControl
{
    private partial class XamlClosure_20
    {
        public static object Build_10(IServiceProvider serviceProvider)
        {
            var textBlock = new TextBlock();
            textBlock.BeginInit();
            // The "Name" path is resolved against the TextBlock's DataContext; the serviceProvider
            // argument is never used.
            textBlock.Bind(TextBlock.TextProperty, new Binding("Name"));
            textBlock.EndInit();
            return textBlock;
        }
    }
}
