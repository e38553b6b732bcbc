namespace Lorrenix.Infrastructure.Presentation.Converters;

using System;
using System.Globalization;
using System.IO;
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;

/// <summary>
/// Shows an image file given by its path in an Image; a missing file shows nothing.
/// </summary>
public sealed class PathToBitmapConverter : IValueConverter {
	public static readonly PathToBitmapConverter Instance = new();

	public Object? Convert(Object? value, Type targetType, Object? parameter, CultureInfo culture)
		=> value is String path && File.Exists(path) ? new Bitmap(path) : null;

	public Object? ConvertBack(Object? value, Type targetType, Object? parameter, CultureInfo culture)
		=> throw new NotSupportedException();
}
