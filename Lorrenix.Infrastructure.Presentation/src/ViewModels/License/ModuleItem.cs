/*
 * Pairs a module's raw identifier with its Italian display label.
 */
namespace Lorrenix.Infrastructure.Presentation.ViewModels.License;

public sealed record ModuleItem(string Id, string DisplayName);
