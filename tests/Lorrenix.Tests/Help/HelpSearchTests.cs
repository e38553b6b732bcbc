/*
 * Tests the help search service with the guide files placed in the help folder of the test output.
 * HelpSearch registers the service with a temp index file for the test, the vocabulary file next
 * to the binaries and a chosen ONNX model path. It keeps the provider in _sp so that Dispose can
 * release it before deleting the directory. One test searches with the real model, and the other
 * points at a model file that does not exist.
 */
using Lorrenix.Application.Help;
using Lorrenix.Infrastructure.Help;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Lorrenix.Tests.Help;

public sealed class HelpSearchTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("lorrenix-help-").FullName;
    /// <summary>
    /// Stays null until HelpSearch runs, and Dispose tolerates that.
    /// </summary>
    private ServiceProvider? _sp;

    public void Dispose()
    {
        _sp?.Dispose();
        try { Directory.Delete(_dir, recursive: true); } catch (IOException) { }
    }

    private IHelpSearchService HelpSearch(string modelOnnxPath)
    {
        // The open generic registration maps every ILogger<T> to NullLogger<T>, so no logging
        // setup is needed.
        var services = new ServiceCollection().AddSingleton(typeof(ILogger<>), typeof(NullLogger<>));
        services.AddHelpSearch(
            blitePath: Path.Combine(_dir, "help.blite"),
            modelOnnxPath: modelOnnxPath,
            vocabTxtPath: Path.Combine(AppContext.BaseDirectory, "help", "vocab.txt"));
        _sp = services.BuildServiceProvider();
        return _sp.GetRequiredService<IHelpSearchService>();
    }

    [Fact]
    public async Task A_question_naming_a_guide_section_finds_it_first_and_its_document_opens()
    {
        var help = HelpSearch(Path.Combine(AppContext.BaseDirectory, "help", "model.onnx"));

        var results = await help.SearchAsync("Come si esporta un backup dei dati?");

        // IsReady is read after the search. The top hit must be the Backup section's heading in
        // backup.md, with its anchor.
        Assert.True(help.IsReady);
        var first = results.Value[0];
        Assert.Equal(("Backup", "Esportare un backup", "backup.md", "esportare-un-backup"),
            (first.Section, first.Title, first.SourceFile, first.Anchor));
        // The source file name from the hit is enough to load the whole markdown document.
        var document = await help.GetDocumentAsync(first.SourceFile);
        Assert.Contains("## Esportare un backup", document.Value.Markdown);
    }

    [Fact]
    public async Task Without_the_embedding_model_the_guide_is_not_ready()
    {
        var help = HelpSearch(Path.Combine(AppContext.BaseDirectory, "help", "missing.onnx"));

        var results = await help.SearchAsync("backup");

        Assert.False(help.IsReady);
        // With the model file missing, the search returns the Help.NotReady error instead of
        // throwing, and IsReady stays false.
        Assert.Equal("Help.NotReady", results.FirstError.Code);
    }
}
