/*
 * A templated panel that only carries device readings and sub-unit statuses for its template to
 * bind to; it has no change callbacks, visual states or logic of its own. FirmwareVersion is text.
 * Temperature, Humidity and GasPressure are floats that start as NaN. Five ItemStatu properties
 * report the laser, gas sensor, weather sensor, TH sensor and AD card, each starting at Idle.
 * Whatever sets these properties, directly or through bindings, decides when the panel shows new
 * data.
 */
using System.Windows;
using System.Windows.Controls;
using LidarWare.Tools;

namespace OzLidarRemoter.App
{
    public class DevStatePanel : Control
    {
        /// <summary>
        /// Each float measurement starts as NaN, so a reading that was never set can be told apart
        /// from a measured 0.
        /// </summary>
        public static readonly DependencyProperty FirmwareVersionProperty;
        public static readonly DependencyProperty TemperatureProperty;
        public static readonly DependencyProperty HumidityProperty;
        public static readonly DependencyProperty GasPressureProperty;

        public static readonly DependencyProperty LaserStatuProperty;
        public static readonly DependencyProperty GasSensorStatuProperty;
        public static readonly DependencyProperty WeatherSensorStatuProperty;
        public static readonly DependencyProperty THSensorStatuProperty;
        public static readonly DependencyProperty ADCardStatuProperty;

        static DevStatePanel()
        {
            // A null callback keeps the default value null, so FirmwareVersion is null until it is
            // set.
            FirmwareVersionProperty = DependencyProperty.Register("FirmwareVersion", typeof(string), typeof(DevStatePanel), new UIPropertyMetadata((PropertyChangedCallback)null));
            // A template trigger or converter must test these values with float.IsNaN, because NaN
            // compares unequal to every value, including itself.
            TemperatureProperty = DependencyProperty.Register("Temperature", typeof(float), typeof(DevStatePanel), new UIPropertyMetadata(float.NaN));
            HumidityProperty = DependencyProperty.Register("Humidity", typeof(float), typeof(DevStatePanel), new UIPropertyMetadata(float.NaN));
            GasPressureProperty = DependencyProperty.Register("GasPressure", typeof(float), typeof(DevStatePanel), new UIPropertyMetadata(float.NaN));

            LaserStatuProperty = DependencyProperty.Register("LaserStatu", typeof(ItemStatu), typeof(DevStatePanel), new UIPropertyMetadata(ItemStatu.Idle));
            GasSensorStatuProperty = DependencyProperty.Register("GasSensorStatu", typeof(ItemStatu), typeof(DevStatePanel), new UIPropertyMetadata(ItemStatu.Idle));
            WeatherSensorStatuProperty = DependencyProperty.Register("WeatherSensorStatu", typeof(ItemStatu), typeof(DevStatePanel), new UIPropertyMetadata(ItemStatu.Idle));
            THSensorStatuProperty = DependencyProperty.Register("THSensorStatu", typeof(ItemStatu), typeof(DevStatePanel), new UIPropertyMetadata(ItemStatu.Idle));
            ADCardStatuProperty = DependencyProperty.Register("ADCardStatu", typeof(ItemStatu), typeof(DevStatePanel), new UIPropertyMetadata(ItemStatu.Idle));

            // Lets the theme resources supply this control's template; a Control without a
            // template has no visual tree.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DevStatePanel), new FrameworkPropertyMetadata(typeof(DevStatePanel)));
        }

        /// <summary>
        /// Like every wrapper here, bindings and XAML bypass this property and call SetValue
        /// directly, so logic added to the getter or setter would not run for them.
        /// </summary>
        public string FirmwareVersion
        {
            get
            {
                return (string)GetValue(FirmwareVersionProperty);
            }
            set
            {
                SetValue(FirmwareVersionProperty, value);
            }
        }

        /// <summary>
        /// The getter's cast unboxes directly to float; storing a double through SetValue is
        /// rejected by WPF because the property type is float.
        /// </summary>
        public float Temperature
        {
            get
            {
                return (float)GetValue(TemperatureProperty);
            }
            set
            {
                SetValue(TemperatureProperty, value);
            }
        }

        public float Humidity
        {
            get
            {
                return (float)GetValue(HumidityProperty);
            }
            set
            {
                SetValue(HumidityProperty, value);
            }
        }

        public float GasPressure
        {
            get
            {
                return (float)GetValue(GasPressureProperty);
            }
            set
            {
                SetValue(GasPressureProperty, value);
            }
        }

        public ItemStatu LaserStatu
        {
            get
            {
                return (ItemStatu)GetValue(LaserStatuProperty);
            }
            set
            {
                SetValue(LaserStatuProperty, value);
            }
        }

        public ItemStatu GasSensorStatu
        {
            get
            {
                return (ItemStatu)GetValue(GasSensorStatuProperty);
            }
            set
            {
                SetValue(GasSensorStatuProperty, value);
            }
        }

        public ItemStatu WeatherSensorStatu
        {
            get
            {
                return (ItemStatu)GetValue(WeatherSensorStatuProperty);
            }
            set
            {
                SetValue(WeatherSensorStatuProperty, value);
            }
        }

        public ItemStatu THSensorStatu
        {
            get
            {
                return (ItemStatu)GetValue(THSensorStatuProperty);
            }
            set
            {
                SetValue(THSensorStatuProperty, value);
            }
        }

        public ItemStatu ADCardStatu
        {
            get
            {
                return (ItemStatu)GetValue(ADCardStatuProperty);
            }
            set
            {
                SetValue(ADCardStatuProperty, value);
            }
        }
    }
}
