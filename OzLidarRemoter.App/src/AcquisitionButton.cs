/*
 * A Button for starting or stopping acquisition that keeps IsEnabled and its visual state in step
 * with two dependency properties. A change to ConnectionState recomputes only IsEnabled. A change
 * to AcquisitionStatu recomputes IsEnabled and also moves the button into the matching state of
 * the AcqusitionStates group. OnApplyTemplate runs both updates once, because the change callbacks
 * never fire for default values, so a new button still starts disabled in the "Idle" state.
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
    public class AcquisitionButton : Button
    {
        public static readonly DependencyProperty ConnectionStateProperty;
        public static readonly DependencyProperty AcquisitionStatuProperty;

        static AcquisitionButton()
        {
            // Defaults to Disconnected, so the button stays disabled until a binding or setter
            // supplies Connected.
            ConnectionStateProperty = DependencyProperty.Register("ConnectionState", typeof(ConnectionState), typeof(AcquisitionButton),
            new UIPropertyMetadata(ConnectionState.Disconnected, OnConnectionStatePropertyChanged));

            AcquisitionStatuProperty = DependencyProperty.Register("AcquisitionStatu", typeof(LidarWare.Tools.ItemStatu), typeof(AcquisitionButton),
            new UIPropertyMetadata(LidarWare.Tools.ItemStatu.Idle, OnAcquisitionStatuPropertyChanged));

            // Makes WPF look up the default style keyed by this type in the theme resources;
            // without it the plain Button template would be used.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AcquisitionButton), new FrameworkPropertyMetadata(typeof(AcquisitionButton)));
        }

        public ConnectionState ConnectionState
        {
            get
            {
                return (ConnectionState)GetValue(ConnectionStateProperty);
            }
            set
            {
                SetValue(ConnectionStateProperty, value);
            }
        }

        private static void OnConnectionStatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((AcquisitionButton)sender).UpdateEnableState();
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

        private static void OnAcquisitionStatuPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((AcquisitionButton)sender).UpdateEnableState();
            ((AcquisitionButton)sender).UpdateVisualByAcquisitionStatu();
        }

        /// <summary>
        /// Enabled only when both conditions hold: Connected with Working gives true, Connected
        /// with Invalid gives false, and Connecting with Idle gives false whatever the status.
        /// </summary>
        private void UpdateEnableState()
        {
            if (ConnectionState != ConnectionState.Connected || AcquisitionStatu == LidarWare.Tools.ItemStatu.Invalid)
                IsEnabled = false;
            else
                IsEnabled = true;
        }

        /// <summary>
        /// Any status other than the four listed values falls back to "Idle"; the true argument
        /// lets the template play its transitions.
        /// </summary>
        private void UpdateVisualByAcquisitionStatu()
        {
            switch (AcquisitionStatu)
            {
                case LidarWare.Tools.ItemStatu.Idle:
                    VisualStateManager.GoToState(this, "Idle", true);
                    break;

                case LidarWare.Tools.ItemStatu.Working:
                    VisualStateManager.GoToState(this, "Working", true);
                    break;

                case LidarWare.Tools.ItemStatu.Initializing:
                    VisualStateManager.GoToState(this, "Initializing", true);
                    break;

                case LidarWare.Tools.ItemStatu.Invalid:
                    VisualStateManager.GoToState(this, "Invalid", true);
                    break;

                default:
                    VisualStateManager.GoToState(this, "Idle", true);
                    break;
            }
        }

        /// <summary>
        /// Runs again whenever the template is re-applied, so the new visual tree picks up the
        /// current property values.
        /// </summary>
        public override void OnApplyTemplate()
        {
            UpdateEnableState();
            UpdateVisualByAcquisitionStatu();
        }
    }
}
