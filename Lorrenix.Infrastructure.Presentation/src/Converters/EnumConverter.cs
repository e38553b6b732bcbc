namespace Lorrenix.Infrastructure.Presentation.Converters;

using System;
using System.Globalization;
using Avalonia.Data.Converters;

/// <summary>
/// Shows an enum value (or null) as its Italian label from <see cref="ItalianLabels"/>.
/// </summary>
public sealed class EnumConverter : IValueConverter {
	public static readonly EnumConverter Instance = new();

	public Object? Convert(Object? value, Type targetType, Object? parameter, CultureInfo culture)
		=> ItalianLabels.GetEnumLabel(value);

	public Object? ConvertBack(Object? value, Type targetType, Object? parameter, CultureInfo culture)
		=> throw new NotSupportedException();
}
