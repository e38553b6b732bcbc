namespace Lorrenix.Infrastructure.Presentation.Converters;

using System;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;

/// <summary>
/// Binds a non-nullable DateTimeOffset to a DatePicker's nullable SelectedDate; a cleared picker
/// leaves the source unchanged.
/// </summary>
public sealed class DateTimeOffsetToDateConverter : IValueConverter {
	public static readonly DateTimeOffsetToDateConverter Instance = new();

	public Object? Convert(Object? value, Type targetType, Object? parameter, CultureInfo culture)
		=> value is DateTimeOffset date ? date : null;

	public Object? ConvertBack(Object? value, Type targetType, Object? parameter, CultureInfo culture)
		=> value is DateTimeOffset date ? date : BindingOperations.DoNothing;
}
