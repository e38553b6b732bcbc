/*
 * Builds two patient-file editor sections in code rather than markup, each a StackPanel that
 * alternates caption TextBlocks with multiline TextBoxes. Each TextBox binds by property name, so
 * the returned panel only shows data once it sits under a data context that exposes those names.
 * The two static wrappers cast each builder's untyped result back to Control for use by the view.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Core;
using Avalonia.Data;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Media;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class PatientFileDetailView : UserControl
{
    /// <summary>
    /// The cast succeeds because the builder always returns a StackPanel.
    /// </summary>
    private static Control BuildStoriaPersonaleSviluppoEditor() => (Control)DevelopmentAndPersonalityEditors.BuildStoriaPersonaleSviluppo(null!);

    private static Control BuildProfiloPersonalitaEditor() => (Control)DevelopmentAndPersonalityEditors.BuildProfiloPersonalita(null!);

    private partial class DevelopmentAndPersonalityEditors
    {
        public static object BuildStoriaPersonaleSviluppo(IServiceProvider serviceProvider)
        {
            // Each box has a fixed height, so longer text stays inside that height instead of
            // stretching the panel, and AcceptsReturn lets Enter add a new line.
            TextBox CreateMultilineTextBox(string path, double height)
            {
                var textBox = new TextBox
                {
                    AcceptsReturn = true,
                    Height = height
                };
                // The path is resolved against the TextBox's inherited DataContext. Avalonia's
                // TextBox text binds two-way by default, so edits are written back to the bound
                // property.
                textBox.Bind(TextBox.TextProperty, new Binding(path));
                return textBox;
            }

            var panel = new StackPanel { Spacing = 10 };

            panel.Children.Add(new TextBlock
            {
                Text = "Infanzia e adolescenza",
                FontWeight = FontWeight.SemiBold
            });
            // Only the first caption is SemiBold, which sets it apart as the section heading. The
            // heights (100, 60, 80) set how tall each field is.
            panel.Children.Add(CreateMultilineTextBox("ChildhoodAdolescence", 100));

            panel.Children.Add(new TextBlock { Text = "Istruzione e formazione" });
            panel.Children.Add(CreateMultilineTextBox("Education", 60));

            panel.Children.Add(new TextBlock { Text = "Carriera" });
            panel.Children.Add(CreateMultilineTextBox("Career", 60));

            panel.Children.Add(new TextBlock { Text = "Vita affettiva e relazionale" });
            panel.Children.Add(CreateMultilineTextBox("AffectiveLife", 80));

            panel.Children.Add(new TextBlock { Text = "Famiglia di origine" });
            panel.Children.Add(CreateMultilineTextBox("FamilyOfOrigin", 80));

            panel.Children.Add(new TextBlock { Text = "Famiglia attuale" });
            panel.Children.Add(CreateMultilineTextBox("CurrentFamily", 80));

            var genogramHint = new TextBlock
            {
                Text = "(Widget genogramma interattivo: futuro)",
                FontSize = 11,
                FontStyle = FontStyle.Italic
            };
            // Binding to a resource observable keeps the foreground tied to the named brush, so
            // the brush is picked up once the control can find the resource and changes along with
            // it.
            genogramHint.Bind(TextBlock.ForegroundProperty, genogramHint.GetResourceObservable("TextFillColorTertiaryBrush"));
            panel.Children.Add(genogramHint);

            return panel;
        }

        /// <summary>
        /// Builds the personality section the same way as BuildStoriaPersonaleSviluppo, with its own
        /// copy of the text-box helper.
        /// </summary>
        public static object BuildProfiloPersonalita(IServiceProvider serviceProvider)
        {
            TextBox CreateMultilineTextBox(string path, double height)
            {
                var textBox = new TextBox
                {
                    AcceptsReturn = true,
                    Height = height
                };
                textBox.Bind(TextBox.TextProperty, new Binding(path));
                return textBox;
            }

            var panel = new StackPanel { Spacing = 10 };

            panel.Children.Add(new TextBlock
            {
                Text = "Tratti caratteriali (uno per riga)",
                FontWeight = FontWeight.SemiBold
            });
            // The caption asks for one trait per line, and AcceptsReturn is what lets the user
            // enter several lines in this single box.
            panel.Children.Add(CreateMultilineTextBox("TraitsText", 100));

            panel.Children.Add(new TextBlock { Text = "Meccanismi di coping (uno per riga)" });
            panel.Children.Add(CreateMultilineTextBox("CopingMechanismsText", 100));

            panel.Children.Add(new TextBlock { Text = "Risorse personali e interessi" });
            panel.Children.Add(CreateMultilineTextBox("StrengthsAndInterests", 80));

            // Only three captioned fields are added here, with no hint line like the one in the
            // development section.
            return panel;
        }
    }
}
