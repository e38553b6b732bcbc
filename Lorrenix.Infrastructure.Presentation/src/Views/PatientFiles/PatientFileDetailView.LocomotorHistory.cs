/*
 * Builds the locomotor-history editor in code as one vertical stack. It has four list sections
 * (previous episodes, orthopedic surgeries, trauma history, related exams), and each section is a
 * heading, an ItemsControl bound to a collection and an add button bound to a command, all by path
 * on the inherited DataContext. A multiline notes box closes the stack. The view model behind the
 * panel must expose these collection, command and text property names.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class PatientFileDetailView : UserControl
{
    /// <summary>
    /// Returns a new, unattached panel on each call; the caller decides where it goes and supplies
    /// the DataContext that every binding path here is resolved against.
    /// </summary>
    private Control BuildAnamnesiLocomotoreEditor()
    {
        var panel = new StackPanel { Spacing = 10.0 };

        panel.Children.Add(new TextBlock
        {
            Text = "Episodi pregressi",
            FontWeight = FontWeight.SemiBold
        });
        // The template lambda ignores both of its arguments and builds a fresh row control for
        // each item; Avalonia gives that row the item as its DataContext, so the row's own
        // bindings resolve against the row view model.
        panel.Children.Add(new ItemsControl
        {
            [!ItemsControl.ItemsSourceProperty] = new Binding("PreviousEpisodes"),
            ItemTemplate = new FuncDataTemplate<LocomotorEpisodeRowViewModel>((_, _) => BuildEpisodioRow())
        });
        // Only Command is bound, with no CommandParameter, so the command itself must know which
        // collection to append to.
        panel.Children.Add(new Button
        {
            Content = "Aggiungi episodio",
            [!Button.CommandProperty] = new Binding("AddPreviousEpisodeCommand"),
            HorizontalAlignment = HorizontalAlignment.Left
        });

        panel.Children.Add(new TextBlock
        {
            Text = "Interventi ortopedici",
            FontWeight = FontWeight.SemiBold
        });
        panel.Children.Add(new ItemsControl
        {
            [!ItemsControl.ItemsSourceProperty] = new Binding("OrthopedicSurgeries"),
            ItemTemplate = new FuncDataTemplate<SurgicalHistoryRowViewModel>((_, _) => BuildVoceLocomotoreItem())
        });
        panel.Children.Add(new Button
        {
            Content = "Aggiungi intervento ortopedico",
            [!Button.CommandProperty] = new Binding("AddOrthopedicSurgeryCommand"),
            HorizontalAlignment = HorizontalAlignment.Left
        });

        panel.Children.Add(new TextBlock
        {
            Text = "Storia traumatica",
            FontWeight = FontWeight.SemiBold
        });
        panel.Children.Add(new ItemsControl
        {
            [!ItemsControl.ItemsSourceProperty] = new Binding("TraumaHistory"),
            ItemTemplate = new FuncDataTemplate<TraumaHistoryRowViewModel>((_, _) => (Control)ItemTemplates.BuildStudioItem(null!))
        });
        panel.Children.Add(new Button
        {
            Content = "Aggiungi trauma",
            [!Button.CommandProperty] = new Binding("AddTraumaCommand"),
            HorizontalAlignment = HorizontalAlignment.Left
        });

        panel.Children.Add(new TextBlock
        {
            Text = "Esami correlati",
            FontWeight = FontWeight.SemiBold
        });
        panel.Children.Add(new ItemsControl
        {
            [!ItemsControl.ItemsSourceProperty] = new Binding("RelatedExams"),
            ItemTemplate = new FuncDataTemplate<InstrumentalExamRowViewModel>((_, _) => (Control)ItemTemplates.BuildVisitaItem(null!))
        });
        panel.Children.Add(new Button
        {
            Content = "Aggiungi esame correlato",
            [!Button.CommandProperty] = new Binding("AddRelatedExamCommand"),
            HorizontalAlignment = HorizontalAlignment.Left
        });

        // Unlike the four section headings, this label is not SemiBold, so it reads as a field
        // caption.
        panel.Children.Add(new TextBlock
        {
            Text = "Protocollo post-operatorio (note)"
        });
        // AcceptsReturn lets Enter insert line breaks instead of being ignored, and the fixed
        // 60-unit height keeps the box from growing with its text.
        panel.Children.Add(new TextBox
        {
            [!TextBox.TextProperty] = new Binding("PostOpProtocolNotes"),
            AcceptsReturn = true,
            Height = 60.0
        });

        return panel;
    }
}
