// Stub: stands in for AVORS.OzVisual's GeoLocator (shows the lidar's GPS position).
using System;
using System.Windows;
using System.Windows.Controls;
using LidarWare.Tools;

namespace AVORS.OzVisual
{
    /// <summary>Shows Location as "经度 x, 纬度 y" text, or nothing when it is null.</summary>
    public class GeoLocator : TextBlock
    {
        public static readonly DependencyProperty LocationProperty =
            DependencyProperty.Register("Location", typeof(GeoLocation), typeof(GeoLocator),
                new PropertyMetadata(null, OnLocationChanged));

        public GeoLocation Location
        {
            get { return (GeoLocation)GetValue(LocationProperty); }
            set { SetValue(LocationProperty, value); }
        }

        private static void OnLocationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GeoLocation loc = e.NewValue as GeoLocation;
            ((GeoLocator)d).Text = loc == null ? string.Empty
                : String.Format("经度 {0:F4}, 纬度 {1:F4}", loc.Longitude, loc.Latitude);
        }
    }
}
