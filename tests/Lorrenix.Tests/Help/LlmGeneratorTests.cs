/*
 * Tests that LlamaHelpGeneratorService, given an empty models directory, throws
 * InvalidOperationException on generation, reports ModelMissing, and never loads the native llama
 * library.
 */
using Lorrenix.Application.Help;
using Lorrenix.Infrastructure.Help;
using Microsoft.Extensions.Logging.Abstractions;

namespace Lorrenix.Tests.Help;

public class LlmGeneratorTests
{
    [Fact]
    public async Task Without_the_model_file_the_AI_answer_reports_the_model_missing()
    {
        var modelsDir = Directory.CreateTempSubdirectory("lorrenix-llm-").FullName;
        try
        {
            // Uses the first catalog variant with a new empty directory, so its model file cannot
            // be present.
            var llm = new LlamaHelpGeneratorService(LlmModelCatalog.All[0], modelsDir, NullLogger<LlamaHelpGeneratorService>.Instance);

            var error = await Assert.ThrowsAsync<InvalidOperationException>(async () =>
            {
                // The error only appears once the async stream is enumerated, so the loop drains
                // the stream inside ThrowsAsync.
                await foreach (var _ in llm.GenerateAsync("Come si esporta un backup?", ["[Backup] Esportare un backup"], CancellationToken.None)) { }
            });

            Assert.Equal(LlmAvailability.ModelMissing, llm.Availability);
            Assert.Contains("non scaricato", error.Message);
            // The expected model path is the catalog file name inside the given models directory.
            Assert.Equal(Path.Combine(modelsDir, LlmModelCatalog.All[0].FileName), llm.ModelInfo.DestinationPath);
            // The missing model is detected without loading the native llama library.
            Assert.False(LLama.Native.NativeLibraryConfig.LLama.LibraryHasLoaded);
        }
        finally { Directory.Delete(modelsDir, recursive: true); }
    }
}
