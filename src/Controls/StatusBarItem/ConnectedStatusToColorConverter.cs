/*
 * Maps a connection status to the brush for a status indicator. Connected gives green, Disabled
 * and Connecting give gray, and any other value gives red. Conversion runs one way only, so the
 * reverse direction always returns an unset value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;

namespace Maps.Analytics.Plugin.Controls.StatusBarItem
{
    public class ConnectedStatusToColorConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws if the bound value is not a ConnectedStatus, and that includes null.
            switch ((ConnectedStatus) value)
            {
                case ConnectedStatus.Connected:
                    return Brushes.Green;
                case ConnectedStatus.Disabled:
                case ConnectedStatus.Connecting:
                    return Brushes.Gray;
                default:
                    return Brushes.Red;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
