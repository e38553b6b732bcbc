/*
 * Builds two Avalonia form panels for the patient file view, one for work history and one for the
 * reason for a psychological consultation. Each panel stacks a label above a text box. A shared
 * helper creates each text box and binds it by property name.
 */
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Media;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles
{
    public partial class PatientFileDetailView : UserControl
    {
        private static Control BuildAnamnesiLavorativaEditor()
        {
            var panel = new StackPanel { Spacing = 10 };

            panel.Children.Add(new TextBlock { Text = "Occupazione attuale" });
            // A null height keeps this a single-line box.
            panel.Children.Add(CreateBoundTextBox("CurrentOccupation", null));

            panel.Children.Add(new TextBlock { Text = "Occupazioni precedenti" });
            panel.Children.Add(CreateBoundTextBox("PreviousOccupations", 60));

            panel.Children.Add(new TextBlock { Text = "Fattori di rischio professionale (uno per riga)" });
            // Because a height is given, the box accepts line breaks, which lets the user enter
            // one factor per line as the label asks.
            panel.Children.Add(CreateBoundTextBox("RiskFactorsText", 80));

            panel.Children.Add(new TextBlock { Text = "Cambiamenti recenti" });
            panel.Children.Add(CreateBoundTextBox("RecentChanges", 60));

            panel.Children.Add(new TextBlock { Text = "Rischi ambientali" });
            panel.Children.Add(CreateBoundTextBox("EnvironmentalRisks", 60));

            return panel;
        }

        private static Control BuildMotivoConsultazionePsicologicaEditor()
        {
            var panel = new StackPanel { Spacing = 10 };

            panel.Children.Add(new TextBlock
            {
                Text = "Problema presentato",
                FontWeight = FontWeight.SemiBold
            });
            // This heading alone is semibold, and at 120 this is the tallest box.
            panel.Children.Add(CreateBoundTextBox("PresentedProblem", 120));

            panel.Children.Add(new TextBlock { Text = "Aspettative rispetto al percorso" });
            panel.Children.Add(CreateBoundTextBox("Expectations", 80));

            panel.Children.Add(new TextBlock { Text = "Evento scatenante (se presente)" });
            panel.Children.Add(CreateBoundTextBox("TriggerEvent", 80));

            return panel;
        }

        /// <summary>
        /// With a height, Enter inserts line breaks and the box gets that fixed height: 60 gives a
        /// 60-unit multiline box. With null, the box keeps its default single-line sizing.
        /// </summary>
        private static TextBox CreateBoundTextBox(string path, double? multilineHeight)
        {
            var textBox = new TextBox();
            // The path is resolved at runtime against the inherited DataContext, so a misspelled
            // path is not caught at compile time.
            textBox.Bind(TextBox.TextProperty, new Binding(path));
            if (multilineHeight.HasValue)
            {
                textBox.AcceptsReturn = true;
                textBox.Height = multilineHeight.Value;
            }
            return textBox;
        }
    }
}
