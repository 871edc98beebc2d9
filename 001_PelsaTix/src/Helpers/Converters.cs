using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace PelsaTix.Helpers
{
    /// <summary>
    /// true gives false and false gives true (resource keys InvertBool, InvertedBool, InverseBool).
    /// </summary>
    public class InvertBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }

    /// <summary>
    /// true when the value is set: not null and, for text, not empty (resource key NullBool).
    /// </summary>
    public class NullBoolToggleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string s ? !string.IsNullOrEmpty(s) : value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// true when the value is null or empty text (resource key IsNullBool).
    /// </summary>
    public class IsNullBoolToggleConverter : NullBoolToggleConverter, IValueConverter
    {
        public new object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)base.Convert(value, targetType, parameter, culture);
        }
    }

    /// <summary>
    /// true when the list is null or holds no items.
    /// </summary>
    public class ListIsNullOrEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is IEnumerable list) || !list.GetEnumerator().MoveNext();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// true when the value's text equals the parameter, e.g. Order "Asc" with parameter "Asc".
    /// </summary>
    public class OrderIsVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.ToString() == parameter?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// true when the sort type's text equals the parameter, e.g. "Date" or "Name".
    /// </summary>
    public class TypeIsVisibleConverter : OrderIsVisibleConverter
    {
    }

    /// <summary>
    /// true when the value's text is one of the '|'-separated names in the parameter, e.g. "Name|All".
    /// </summary>
    public class SortByToIsVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (parameter?.ToString() ?? "").Split('|').Contains(value?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Picks from the ','-separated parameter: the first part for true, the last for false,
    /// e.g. '1,1,0.25' gives "1" or "0.25".
    /// </summary>
    public class BoolToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var parts = (parameter?.ToString() ?? "").Split(',');
            return value is bool b && b ? parts.First() : parts.Last();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Colour of a pill: the brand blue when selected, else transparent.
    /// </summary>
    public class BoolToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? (Color)Application.Current.Resources["LanvoToBlue"] : Color.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Text colour of a pill from the ','-separated parameter: the first colour when selected, the
    /// second otherwise; a part that is not a colour gives the default colour.
    /// </summary>
    public class FontColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var parts = (parameter?.ToString() ?? "").Split(',');
            try
            {
                return (Color)new ColorTypeConverter().ConvertFromInvariantString(value is bool b && b ? parts.First() : parts.Last());
            }
            catch (InvalidOperationException)
            {
                return Color.Default;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Shows the Mobile text whose key is the value, or the value itself when there is none.
    /// </summary>
    public class TranslateFromIdConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var id = value?.ToString();
            return string.IsNullOrEmpty(id) ? id : Resources.TextResourcing.Mobile.ResourceManager.GetString(id) ?? id;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
