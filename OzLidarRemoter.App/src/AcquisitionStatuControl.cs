/*
 * Shows acquisition figures and an acquisition status. Energy, Frequency and WaveLength are plain
 * dependency properties with no callbacks, and the template reads them through bindings.
 * AcquisitionStatu drives the AcqusitionStates visual group. Only a change of AcquisitionStatu
 * moves the visual state, and there is no OnApplyTemplate override, so this code never puts a
 * control into a state while its status stays at the default Idle. Unlike AcquisitionButton, a
 * status outside the four known values selects "Unkonwn" here rather than "Idle".
 */
using System.Windows;
using System.Windows.Controls;

namespace OzLidarRemoter.App
{
    [TemplateVisualState(Name = "Unkonwn", GroupName = "AcqusitionStates")]
    [TemplateVisualState(Name = "Idle", GroupName = "AcqusitionStates")]
    [TemplateVisualState(Name = "Invalid", GroupName = "AcqusitionStates")]
    [TemplateVisualState(Name = "Working", GroupName = "AcqusitionStates")]
    [TemplateVisualState(Name = "Initializing", GroupName = "AcqusitionStates")]
    public class AcquisitionStatuControl : Control
    {
        /// <summary>
        /// Energy and Frequency are float and WaveLength is int; a value passed to SetValue
        /// directly must be exactly this type, e.g. 1.0f rather than 1.0, or WPF throws
        /// ArgumentException.
        /// </summary>
        public static readonly DependencyProperty EnergyProperty;
        public static readonly DependencyProperty FrequencyProperty;
        public static readonly DependencyProperty WaveLengthProperty;
        public static readonly DependencyProperty AcquisitionStatuProperty;

        static AcquisitionStatuControl()
        {
            EnergyProperty = DependencyProperty.Register("Energy", typeof(float),
                typeof(AcquisitionStatuControl), new FrameworkPropertyMetadata(0.0f));

            FrequencyProperty = DependencyProperty.Register("Frequency", typeof(float),
                typeof(AcquisitionStatuControl), new FrameworkPropertyMetadata(0.0f));

            WaveLengthProperty = DependencyProperty.Register("WaveLength", typeof(int),
                typeof(AcquisitionStatuControl), new FrameworkPropertyMetadata(532));

            // This callback is the only path to VisualStateManager in this class.
            AcquisitionStatuProperty = DependencyProperty.Register("AcquisitionStatu", typeof(LidarWare.Tools.ItemStatu), typeof(AcquisitionStatuControl),
            new UIPropertyMetadata(LidarWare.Tools.ItemStatu.Idle, OnAcquisitionStatuPropertyChanged));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(AcquisitionStatuControl), new FrameworkPropertyMetadata(typeof(AcquisitionStatuControl)));
        }

        public float Energy
        {
            get
            {
                return (float)GetValue(EnergyProperty);
            }
            set
            {
                SetValue(EnergyProperty, value);
            }
        }

        public float Frequency
        {
            get
            {
                return (float)GetValue(FrequencyProperty);
            }
            set
            {
                SetValue(FrequencyProperty, value);
            }
        }

        public int WaveLength
        {
            get
            {
                return (int)GetValue(WaveLengthProperty);
            }
            set
            {
                SetValue(WaveLengthProperty, value);
            }
        }

        public LidarWare.Tools.ItemStatu AcquisitionStatu
        {
            get
            {
                return (LidarWare.Tools.ItemStatu)GetValue(AcquisitionStatuProperty);
            }
            set
            {
                SetValue(AcquisitionStatuProperty, value);
            }
        }

        /// <summary>
        /// Unboxes the old and new values into the enum before dispatching to the instance method;
        /// the casts hold because the property is registered with type ItemStatu.
        /// </summary>
        private static void OnAcquisitionStatuPropertyChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            ((AcquisitionStatuControl)sender).OnAcquisitionStatuChanged((LidarWare.Tools.ItemStatu)args.OldValue,
                (LidarWare.Tools.ItemStatu)args.NewValue);
        }

        /// <summary>
        /// Chooses the visual state from newStatu alone; GoToState with true plays any transitions
        /// the template defines.
        /// </summary>
        private void OnAcquisitionStatuChanged(LidarWare.Tools.ItemStatu oldStatu, LidarWare.Tools.ItemStatu newStatu)
        {
            switch (newStatu)
            {
                case LidarWare.Tools.ItemStatu.Idle:
                    VisualStateManager.GoToState(this, "Idle", true);
                    break;

                case LidarWare.Tools.ItemStatu.Invalid:
                    VisualStateManager.GoToState(this, "Invalid", true);
                    break;

                case LidarWare.Tools.ItemStatu.Initializing:
                    VisualStateManager.GoToState(this, "Initializing", true);
                    break;

                case LidarWare.Tools.ItemStatu.Working:
                    VisualStateManager.GoToState(this, "Working", true);
                    break;

                // Reached for any integer cast to ItemStatu that matches none of the four names
                // above.
                default:
                    VisualStateManager.GoToState(this, "Unkonwn", true);
                    break;
            }
        }
    }
}
