namespace Lorrenix.Infrastructure.Presentation.Converters;

using System;
using System.Globalization;
using Avalonia.Data.Converters;

/// <summary>
/// Picks one of two texts given as "TextWhenTrue|TextWhenFalse" in the converter parameter.
/// </summary>
public sealed class BoolToStringConverter : IValueConverter {
	public static readonly BoolToStringConverter Instance = new();

	public Object? Convert(Object? value, Type targetType, Object? parameter, CultureInfo culture) {
		var texts = (parameter as String ?? String.Empty).Split('|');
		return value is true ? texts[0] : texts.Length > 1 ? texts[1] : String.Empty;
	}

	public Object? ConvertBack(Object? value, Type targetType, Object? parameter, CultureInfo culture)
		=> throw new NotSupportedException();
}
