/*
 * Builds, in code, the Avalonia controls for two anamnesis editor sections: family history and
 * present illness. Each section is a StackPanel of labelled text boxes and lists, all bound by
 * property name to whatever DataContext the returned control inherits from the caller. List rows
 * come from FuncDataTemplate factories, which create fresh controls for each item. In an exam row,
 * the DataContext is the row item, so its remove button reaches back up to the editor's command
 * through the enclosing ItemsControl.
 */
namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles
{
    using Avalonia;
    using Avalonia.Controls;
    using Avalonia.Controls.Templates;
    using Avalonia.Data;
    using Avalonia.Layout;
    using Avalonia.Media;
    using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

    public partial class PatientFileDetailView : UserControl
    {
        // Riga di un esame dell'anamnesi patologica prossima: data, tipo, esito e
        // rimozione tramite il comando dell'editor.
        private static Control BuildExamRow()
        {
            var border = new Border
            {
                BorderThickness = new Thickness(1, 1, 1, 1),
                CornerRadius = new CornerRadius(6, 6, 6, 6),
                Padding = new Thickness(8, 8, 8, 8),
                Margin = new Thickness(0, 0, 0, 6),
            };
            // GetResourceObservable keeps the border brush bound to the resource, so the brush
            // updates if the resource value changes, for example on a theme switch, instead of
            // being read only once.
            border.Bind(Border.BorderBrushProperty, border.GetResourceObservable("CardStrokeColorDefaultBrush"));

            var panel = new StackPanel { Spacing = 6 };
            border.Child = panel;

            var datePicker = new DatePicker();
            // Inside the template, "Date" and the other paths resolve against the row's own
            // DataContext, which is the InstrumentalExamRowViewModel item, not against the editor.
            datePicker.Bind(DatePicker.SelectedDateProperty, new Binding("Date"));
            panel.Children.Add(datePicker);

            // The two star columns split the width left over after the Auto column is sized to the
            // button. For example, a 400-wide row with an 80-wide button gives each text box 160.
            var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,*,Auto") };
            panel.Children.Add(grid);

            var typeBox = new TextBox { PlaceholderText = "Tipo" };
            Grid.SetColumn(typeBox, 0);
            typeBox.Bind(TextBox.TextProperty, new Binding("Type"));
            grid.Children.Add(typeBox);

            var outcomeBox = new TextBox
            {
                PlaceholderText = "Esito",
                Margin = new Thickness(6, 0, 0, 0),
            };
            Grid.SetColumn(outcomeBox, 1);
            outcomeBox.Bind(TextBox.TextProperty, new Binding("Findings"));
            grid.Children.Add(outcomeBox);

            var removeButton = new Button
            {
                Content = "Rimuovi",
                Margin = new Thickness(6, 0, 0, 0),
            };
            Grid.SetColumn(removeButton, 2);
            // The row's DataContext is the exam item, which has no such command. The binding
            // therefore climbs to the nearest ItemsControl, whose DataContext is the editor. If
            // the row is hosted without an ItemsControl ancestor, the path does not resolve and
            // the button gets no command.
            removeButton.Bind(Button.CommandProperty, new Binding("DataContext.RemoveExamCommand")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
                {
                    AncestorType = typeof(ItemsControl),
                    AncestorLevel = 1,
                },
            });
            // An empty Binding passes the row's DataContext itself, the exam item, so
            // RemoveExamCommand knows which entry to remove.
            removeButton.Bind(Button.CommandParameterProperty, new Binding());
            grid.Children.Add(removeButton);

            return border;
        }

        // Anamnesi familiare: elenco dei familiari, malattie ereditarie,
        // riferimento al genogramma e note.
        private static Control BuildAnamnesiFamiliareEditor()
        {
            var panel = new StackPanel { Spacing = 10 };

            panel.Children.Add(new TextBlock
            {
                Text = "Familiari",
                FontWeight = FontWeight.SemiBold,
            });

            // The template lambda ignores both its arguments and builds a new row control for each
            // relative. The generic type restricts which items this template matches.
            var relatives = new ItemsControl
            {
                ItemTemplate = new FuncDataTemplate<RelativeHealthRowViewModel>((_, _) => BuildFamilyHistoryRow()),
            };
            relatives.Bind(ItemsControl.ItemsSourceProperty, new Binding("Relatives"));
            panel.Children.Add(relatives);

            var addButton = new Button
            {
                Content = "Aggiungi familiare",
                HorizontalAlignment = HorizontalAlignment.Left,
            };
            // Bound to the editor's command, so the button's enabled state follows the command's
            // CanExecute.
            addButton.Bind(Button.CommandProperty, new Binding("AddRelativeCommand"));
            panel.Children.Add(addButton);

            panel.Children.Add(new TextBlock { Text = "Malattie ereditarie (una per riga)" });

            // AcceptsReturn lets Enter insert line breaks, which the label relies on for "one per
            // line". The fixed height of 60 keeps the box compact.
            var diseasesBox = new TextBox
            {
                AcceptsReturn = true,
                Height = 60,
            };
            diseasesBox.Bind(TextBox.TextProperty, new Binding("HereditaryText"));
            panel.Children.Add(diseasesBox);

            panel.Children.Add(new TextBlock { Text = "Riferimento genogramma" });

            // The placeholder only shows a sample format; nothing in this view checks the entered
            // value against it.
            var genogramBox = new TextBox { PlaceholderText = "Es. GENO-20260517-001" };
            genogramBox.Bind(TextBox.TextProperty, new Binding("GenogrammaReference"));
            panel.Children.Add(genogramBox);

            panel.Children.Add(new TextBlock { Text = "Note" });

            var notesBox = new TextBox
            {
                AcceptsReturn = true,
                Height = 60,
            };
            notesBox.Bind(TextBox.TextProperty, new Binding("Notes"));
            panel.Children.Add(notesBox);

            return panel;
        }

        /// <summary>
        /// Present illness editor: free-text progression, treatments and outcomes fields, plus a
        /// list of exams built with BuildExamRow.
        /// </summary>
        private static Control BuildAnamnesiPatologicaProssimaEditor()
        {
            var panel = new StackPanel { Spacing = 10 };

            panel.Children.Add(new TextBlock { Text = "Evoluzione" });
            var progression = new TextBox { AcceptsReturn = true, Height = 80 };
            progression.Bind(TextBox.TextProperty, new Binding("Progression"));
            panel.Children.Add(progression);

            panel.Children.Add(new TextBlock { Text = "Esami eseguiti", FontWeight = FontWeight.SemiBold });
            var exams = new ItemsControl
            {
                ItemTemplate = new FuncDataTemplate<InstrumentalExamRowViewModel>((_, _) => BuildExamRow()),
            };
            // "Exams" is read from the editor DataContext, and each item becomes one exam row; the
            // items' type must match InstrumentalExamRowViewModel for the template to apply.
            exams.Bind(ItemsControl.ItemsSourceProperty, new Binding("Exams"));
            panel.Children.Add(exams);

            var addButton = new Button { Content = "Aggiungi esame", HorizontalAlignment = HorizontalAlignment.Left };
            // Adds an entry through the editor's command; the new row appears only if Exams raises
            // collection change notifications.
            addButton.Bind(Button.CommandProperty, new Binding("AddExamCommand"));
            panel.Children.Add(addButton);

            panel.Children.Add(new TextBlock { Text = "Trattamenti tentati" });
            var treatments = new TextBox { AcceptsReturn = true, Height = 60 };
            treatments.Bind(TextBox.TextProperty, new Binding("TreatmentsTried"));
            panel.Children.Add(treatments);

            panel.Children.Add(new TextBlock { Text = "Esiti" });
            var outcomes = new TextBox { AcceptsReturn = true, Height = 60 };
            outcomes.Bind(TextBox.TextProperty, new Binding("Outcomes"));
            panel.Children.Add(outcomes);

            return panel;
        }
    }
}
