namespace Lorrenix.Infrastructure.Presentation.Converters;

using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

/// <summary>
/// Turns a colour given as text ("#30953B") into the Color a brush binds to.
/// </summary>
public sealed class HexToColorConverter : IValueConverter {
	public static readonly HexToColorConverter Instance = new();

	public Object? Convert(Object? value, Type targetType, Object? parameter, CultureInfo culture)
		=> value is String text && Color.TryParse(text, out var color) ? color : Colors.Transparent;

	public Object? ConvertBack(Object? value, Type targetType, Object? parameter, CultureInfo culture)
		=> throw new NotSupportedException();
}
