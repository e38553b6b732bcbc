namespace Lorrenix.Domain.PatientFiles;

/// <summary>
/// Strongly-typed ID for a <see cref="BodyChartCustomView"/> entity.
/// </summary>
public sealed record BodyChartCustomViewId(Ulid Value)
{
    /// <summary>
    /// A ULID starts with a timestamp, so ids sort roughly by creation. Parse rejects malformed
    /// text.
    /// </summary>
    public static BodyChartCustomViewId New() => new(Ulid.NewUlid());
    public static BodyChartCustomViewId Parse(string s) => new(Ulid.Parse(s));

    public override string ToString() => Value.ToString();
}
