/*
 * Observable state for one model download. Start takes the variant and a CancellationTokenSource,
 * Update sets percent and text, and Finish or Cancel end it.
 */
namespace Lorrenix.Application.Help;

public interface IModelDownloadTracker
{
    bool IsActive { get; }
    LlmModelVariant? Variant { get; }
    double Percent { get; }
    string StatusText { get; }
    event Action? StateChanged;

    void Start(LlmModelVariant variant, System.Threading.CancellationTokenSource cts);
    void Update(double percent, string statusText);
    void Finish(string finalMessage);
    void Cancel();
}
