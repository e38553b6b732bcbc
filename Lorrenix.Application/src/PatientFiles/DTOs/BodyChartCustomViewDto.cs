/*
 * Carries a custom body chart view's text id, name and image file name.
 */
namespace Lorrenix.Application.PatientFiles.DTOs;

public sealed record BodyChartCustomViewDto(string Id, string Name, string ImageFileName);
