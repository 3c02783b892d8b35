using Microsoft.UI.Xaml.Data;
using System;

namespace WhisperUI
{
	public class FloatToDoubleConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, string language)
		{
			return (double)(float)value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, string language)
		{
			return (float)(double)value;
		}
	}

}
