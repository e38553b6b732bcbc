/*
 * Builds text blocks for the invoices view that show the view model's selected folder path. Each
 * of the three builder methods makes a new TextBlock and binds its Text to SelectedFolderPath on
 * an InvoicesViewModel through a compiled property path, so the text follows that property.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Core;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

namespace Lorrenix.Infrastructure.Presentation.Views.Invoices;

public partial class InvoicesView : UserControl
{
    private partial class XamlClosure_20
    {
        /// <summary>
        /// Returns a new TextBlock on every call. The service provider passed in lets ProvideValue
        /// resolve the binding's source.
        /// </summary>
        public static object Build_6(IServiceProvider serviceProvider)
        {
            var textBlock = new TextBlock();
            // The accessor casts its source to InvoicesViewModel and has no setter, so the path
            // only reads. The INPC accessor refreshes the text when the view model raises
            // PropertyChanged.
            var binding = new CompiledBindingExtension(new CompiledBindingPathBuilder()
                .Property(
                    new ClrPropertyInfo("SelectedFolderPath", o => ((InvoicesViewModel)o).SelectedFolderPath, null, typeof(string)),
                    PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                .Build());
            textBlock.Bind(TextBlock.TextProperty, binding.ProvideValue(serviceProvider));
            return textBlock;
        }

        /// <summary>
        /// Built the same way as Build_6, but returns a separate TextBlock instance.
        /// </summary>
        public static object Build_7(IServiceProvider serviceProvider)
        {
            var textBlock = new TextBlock();
            var binding = new CompiledBindingExtension(new CompiledBindingPathBuilder()
                .Property(
                    new ClrPropertyInfo("SelectedFolderPath", o => ((InvoicesViewModel)o).SelectedFolderPath, null, typeof(string)),
                    PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                .Build());
            textBlock.Bind(TextBlock.TextProperty, binding.ProvideValue(serviceProvider));
            return textBlock;
        }

        /// <summary>
        /// Same as Build_6; each caller gets its own bound TextBlock.
        /// </summary>
        public static object Build_8(IServiceProvider serviceProvider)
        {
            var textBlock = new TextBlock();
            var binding = new CompiledBindingExtension(new CompiledBindingPathBuilder()
                .Property(
                    new ClrPropertyInfo("SelectedFolderPath", o => ((InvoicesViewModel)o).SelectedFolderPath, null, typeof(string)),
                    PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                .Build());
            textBlock.Bind(TextBlock.TextProperty, binding.ProvideValue(serviceProvider));
            return textBlock;
        }
    }
}
