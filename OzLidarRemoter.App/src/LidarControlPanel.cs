/*
 * A WPF templated control that shows lidar acquisition settings and device readings, and turns a
 * click on its acquisition button into a start or stop request. Dependency properties hold the
 * connection state, acquisition status, chosen parameters and telemetry, and outside code sets
 * them. Changes to ConnectionState and AcquisitionStatu update the visual state and which template
 * parts are enabled. OnApplyTemplate must run first: it finds the named parts, hooks the button
 * and sets the flag that lets UpdateInputsStates touch those parts. Changes to LaserShot or
 * MaxLaserShot recompute LaserAgePercent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using LidarWare.Tools;

namespace OzLidarRemoter.App
{
    /// <summary>
    /// These attributes declare the visual states a template may define. The GoToState calls in
    /// this class only use the ConnectionStates group (Connected, NotConnected); the
    /// AcqusitionStates names are declared as written for templates to use.
    /// </summary>
    [TemplateVisualState(Name = "Unkonwn", GroupName = "AcqusitionStates")]
    [TemplateVisualState(Name = "Idle", GroupName = "AcqusitionStates")]
    [TemplateVisualState(Name = "Invalid", GroupName = "AcqusitionStates")]
    [TemplateVisualState(Name = "Working", GroupName = "AcqusitionStates")]
    [TemplateVisualState(Name = "Initializing", GroupName = "AcqusitionStates")]

    [TemplateVisualState(Name = "Connected", GroupName = "ConnectionStates")]
    [TemplateVisualState(Name = "NotConnected", GroupName = "ConnectionStates")]

    public class LidarControlPanel : Control
    {
        /// <summary>
        /// The AcquisitionTimeSelections getter returns this array instance itself, so any change
        /// to its elements is seen by every later reader.
        /// </summary>
        private double[] _acquisitionTimeSelections = new double[] { 1, 3, 5, 10, 15, 20, 30 };

        /// <summary>
        /// Stays false until OnApplyTemplate has filled the part fields. Property-changed callbacks
        /// can fire before that, for example when properties are set in XAML, so UpdateInputsStates
        /// checks this flag before using the parts.
        /// </summary>
        private bool _isTemplated = false;

        /// <summary>
        /// Each part is found by name in OnApplyTemplate with an 'as' cast, so a field is null if
        /// the template has no element of that name and type.
        /// </summary>
        private Button _btnAcq;
        private Button _btnAutoPeak;
        private ComboBox _cbxTotalTime;
        private ComboBox _cbxTime;
        private ComboBox _cbxFreq;
        private ComboBox _cbxResolution;

        /// <summary>
        /// Both events are raised with an empty EventArgs, so handlers have to read the chosen
        /// parameters, such as AcquisitionTime or SelectedFrequency, from the control itself.
        /// </summary>
        public event EventHandler RequestStartAcq;
        public event EventHandler RequestStopAcq;

        /// <summary>
        /// Defaults to Disconnected. Every change runs both the visual-state update and the input
        /// enabling.
        /// </summary>
        public static readonly DependencyProperty ConnectionStateProperty =
            DependencyProperty.Register("ConnectionState", typeof(ConnectionState), typeof(LidarControlPanel),
            new UIPropertyMetadata(ConnectionState.Disconnected, OnConnectionStatePropertyChanged));

        public ConnectionState ConnectionState
        {
            get { return (ConnectionState)GetValue(ConnectionStateProperty); }
            set { SetValue(ConnectionStateProperty, value); }
        }

        /// <summary>
        /// UpdateConnectionVisual switches the template's connection state, and UpdateInputsStates
        /// then re-enables or disables the button and selectors for the new state.
        /// </summary>
        private static void OnConnectionStatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((LidarControlPanel)sender).UpdateConnectionVisual();
            ((LidarControlPanel)sender).UpdateInputsStates();
        }

        /// <summary>
        /// Defaults to Idle. A change re-evaluates only which inputs are enabled; the visual state
        /// does not change.
        /// </summary>
        public static readonly DependencyProperty AcquisitionStatuProperty =
            DependencyProperty.Register("AcquisitionStatu", typeof(ItemStatu), typeof(LidarControlPanel),
            new UIPropertyMetadata(ItemStatu.Idle, OnAcquisitionStatuPropertyChanged));
        [Category("AcquisitionStates")]
        public ItemStatu AcquisitionStatu
        {
            get { return (ItemStatu)GetValue(AcquisitionStatuProperty); }
            set { SetValue(AcquisitionStatuProperty, value); }
        }

        private static void OnAcquisitionStatuPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((LidarControlPanel)sender).UpdateInputsStates();
        }

        /// <summary>
        /// No change callback; this is a display value for the template to bind to.
        /// </summary>
        public static readonly DependencyProperty AcquisitionProgressProperty =
            DependencyProperty.Register("AcquisitionProgress", typeof(int), typeof(LidarControlPanel),
            new UIPropertyMetadata(0));

        [Category("AcquisitionStates")]
        public int AcquisitionProgress
        {
            get { return (int)GetValue(AcquisitionProgressProperty); }
            set { SetValue(AcquisitionProgressProperty, value); }
        }

        /// <summary>
        /// A plain CLR property rather than a dependency property. It always exposes the fixed
        /// array in _acquisitionTimeSelections.
        /// </summary>
        [Category("OperationOptions")]
        public double[] AcquisitionTimeSelections
        {
            get { return _acquisitionTimeSelections; }
        }

        /// <summary>
        /// Defaults to null until a caller supplies the list of choices.
        /// </summary>
        public static readonly DependencyProperty ResolutionSelectionsProperty =
            DependencyProperty.Register("ResolutionSelections", typeof(float[]), typeof(LidarControlPanel),
            new FrameworkPropertyMetadata(null));

        [Category("OperationOptions")]
        public float[] ResolutionSelections
        {
            get { return (float[])GetValue(ResolutionSelectionsProperty); }
            set { SetValue(ResolutionSelectionsProperty, value); }
        }

        public static readonly DependencyProperty FreqSelectionsProperty =
            DependencyProperty.Register("FreqSelections", typeof(float[]), typeof(LidarControlPanel),
            new UIPropertyMetadata(null));

        [Category("OperationOptions")]
        public float[] FreqSelections
        {
            get { return (float[])GetValue(FreqSelectionsProperty); }
            set { SetValue(FreqSelectionsProperty, value); }
        }


        /// <summary>
        /// Defaults to 10. Nothing here checks that the value is one of FreqSelections.
        /// </summary>
        public static readonly DependencyProperty SelectedFrequencyProperty =
            DependencyProperty.Register("SelectedFrequency", typeof(float), typeof(LidarControlPanel),
            new FrameworkPropertyMetadata(10f));

        [Category("Parameters")]
        public float SelectedFrequency
        {
            get { return (float)GetValue(SelectedFrequencyProperty); }
            set { SetValue(SelectedFrequencyProperty, value); }
        }

        /// <summary>
        /// An int, while the offered choices in AcquisitionTimeSelections are doubles.
        /// </summary>
        public static readonly DependencyProperty AcquisitionTimeProperty =
            DependencyProperty.Register("AcquisitionTime", typeof(int), typeof(LidarControlPanel),
            new FrameworkPropertyMetadata(1));

        [Category("Parameters")]
        public int AcquisitionTime
        {
            get { return (int)GetValue(AcquisitionTimeProperty); }
            set { SetValue(AcquisitionTimeProperty, value); }
        }

        public static readonly DependencyProperty AcquisitionTotalTimeProperty =
            DependencyProperty.Register("AcquisitionTotalTime", typeof(int), typeof(LidarControlPanel),
            new FrameworkPropertyMetadata(1));

        [Category("Parameters")]
        public int AcquisitionTotalTime
        {
            get { return (int)GetValue(AcquisitionTotalTimeProperty); }
            set { SetValue(AcquisitionTotalTimeProperty, value); }
        }


        /// <summary>
        /// Defaults to 15. Like SelectedFrequency, it is not checked against ResolutionSelections.
        /// </summary>
        public static readonly DependencyProperty ResolutionProperty =
            DependencyProperty.Register("Resolution", typeof(float), typeof(LidarControlPanel),
            new FrameworkPropertyMetadata(15f));

        [Category("Parameters")]
        public float Resolution
        {
            get { return (float)GetValue(ResolutionProperty); }
            set { SetValue(ResolutionProperty, value); }
        }

        /// <summary>
        /// This property and the status flags below have no change callbacks; they only carry
        /// values for display.
        /// </summary>
        public static readonly DependencyProperty DevConsumptionProperty =
            DependencyProperty.Register("DevConsumption", typeof(float), typeof(LidarControlPanel),
            new UIPropertyMetadata(0f));

        public float DevConsumption
        {
            get { return (float)GetValue(DevConsumptionProperty); }
            set { SetValue(DevConsumptionProperty, value); }
        }

        public static readonly DependencyProperty IsSystemOnProperty =
            DependencyProperty.Register("IsSystemOn", typeof(bool), typeof(LidarControlPanel),
            new PropertyMetadata(false));


        public bool IsSystemOn
        {
            get { return (bool)GetValue(IsSystemOnProperty); }
            set { SetValue(IsSystemOnProperty, value); }
        }

        public static readonly DependencyProperty IsPumpOnProperty =
            DependencyProperty.Register("IsPumpOn", typeof(bool), typeof(LidarControlPanel),
            new PropertyMetadata(false));

        public bool IsPumpOn
        {
            get { return (bool)GetValue(IsPumpOnProperty); }
            set { SetValue(IsPumpOnProperty, value); }
        }

        public static readonly DependencyProperty IsLaserOnProperty =
            DependencyProperty.Register("IsLaserOn", typeof(bool), typeof(LidarControlPanel),
            new PropertyMetadata(false));

        public bool IsLaserOn
        {
            get { return (bool)GetValue(IsLaserOnProperty); }
            set { SetValue(IsLaserOnProperty, value); }
        }

        public static readonly DependencyProperty IsShutterOpenProperty =
            DependencyProperty.Register("IsShutterOpen", typeof(bool), typeof(LidarControlPanel),
            new PropertyMetadata(false));

        public bool IsShutterOpen
        {
            get { return (bool)GetValue(IsShutterOpenProperty); }
            set { SetValue(IsShutterOpenProperty, value); }
        }


        public static readonly DependencyProperty IsWaterFlowProperty =
            DependencyProperty.Register("IsWaterFlow", typeof(bool), typeof(LidarControlPanel),
            new PropertyMetadata(false));

        public bool IsWaterFlow
        {
            get { return (bool)GetValue(IsWaterFlowProperty); }
            set { SetValue(IsWaterFlowProperty, value); }
        }

        public static readonly DependencyProperty IsKeyOnProperty =
            DependencyProperty.Register("IsKeyOn", typeof(bool), typeof(LidarControlPanel),
            new PropertyMetadata(false));

        public bool IsKeyOn
        {
            get { return (bool)GetValue(IsKeyOnProperty); }
            set { SetValue(IsKeyOnProperty, value); }
        }

        /// <summary>
        /// MaxLaserShot and LaserShot share OnLaserShotPropertyChanged, so a change to either one
        /// recomputes LaserAgePercent.
        /// </summary>
        public static readonly DependencyProperty MaxLaserShotProperty =
            DependencyProperty.Register("MaxLaserShot", typeof(int), typeof(LidarControlPanel),
            new UIPropertyMetadata(0, OnLaserShotPropertyChanged));

        public int MaxLaserShot
        {
            get { return (int)GetValue(MaxLaserShotProperty); }
            set { SetValue(MaxLaserShotProperty, value); }
        }

        public static readonly DependencyProperty LaserShotProperty =
            DependencyProperty.Register("LaserShot", typeof(int), typeof(LidarControlPanel),
            new UIPropertyMetadata(0, OnLaserShotPropertyChanged));

        public int LaserShot
        {
            get { return (int)GetValue(LaserShotProperty); }
            set { SetValue(LaserShotProperty, value); }
        }


        /// <summary>
        /// A derived value. Any value set from outside is overwritten the next time LaserShot or
        /// MaxLaserShot changes.
        /// </summary>
        public static readonly DependencyProperty LaserAgePercentProperty =
            DependencyProperty.Register("LaserAgePercent", typeof(int), typeof(LidarControlPanel),
            new UIPropertyMetadata(0));
        
        public int LaserAgePercent
        {
            get { return (int)GetValue(LaserAgePercentProperty); }
            set { SetValue(LaserAgePercentProperty, value); }
        }

        private static void OnLaserShotPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((LidarControlPanel)sender).OnLaserShotChanged();
        }

        /// <summary>
        /// Computes the share of MaxLaserShot not yet used by LaserShot, as a whole percent. For
        /// example, Max 1000 and shot 250 give 750*100/1000 = 75. Max 1000 and shot 333 give 66.7,
        /// which the cast truncates to 66. A LaserShot above the maximum gives a negative result:
        /// 1200 of 1000 gives -20.
        /// </summary>
        private void OnLaserShotChanged()
        {
            // A zero or negative maximum would divide by zero or give a meaningless ratio, so the
            // percent is set to 0 instead.
            if (MaxLaserShot <= 0)
            {
                LaserAgePercent = 0;
                return;
            }
            // Multiplying by 100f moves the division into float arithmetic, so the ratio is not
            // cut to 0 or 1 by integer division before it is scaled.
            LaserAgePercent = (int)((MaxLaserShot - LaserShot) * 100f / MaxLaserShot);
        }

        /// <summary>
        /// Energy, frequency and temperature readings are plain display values with a default of 0
        /// and no callbacks.
        /// </summary>
        public static readonly DependencyProperty Energy266Property =
            DependencyProperty.Register("Energy266", typeof(float), typeof(LidarControlPanel),
            new PropertyMetadata(0f));

        public float Energy266
        {
            get { return (float)GetValue(Energy266Property); }
            set { SetValue(Energy266Property, value); }
        }

        public static readonly DependencyProperty Energy289Property =
            DependencyProperty.Register("Energy289", typeof(float), typeof(LidarControlPanel),
            new PropertyMetadata(0f));

        public float Energy289
        {
            get { return (float)GetValue(Energy289Property); }
            set { SetValue(Energy289Property, value); }
        }

        public static readonly DependencyProperty Energy316Property =
            DependencyProperty.Register("Energy316", typeof(float), typeof(LidarControlPanel),
            new PropertyMetadata(0f));

        public float Energy316
        {
            get { return (float)GetValue(Energy316Property); }
            set { SetValue(Energy316Property, value); }
        }

        public static readonly DependencyProperty LaserFreqProperty =
            DependencyProperty.Register("LaserFreq", typeof(float), typeof(LidarControlPanel),
            new PropertyMetadata(0f));

        public float LaserFreq
        {
            get { return (float)GetValue(LaserFreqProperty); }
            set { SetValue(LaserFreqProperty, value); }
        }

        public static readonly DependencyProperty TempCrystalProperty =
            DependencyProperty.Register("TempCrystal", typeof(float), typeof(LidarControlPanel),
            new PropertyMetadata(0f));

        public float TempCrystal
        {
            get { return (float)GetValue(TempCrystalProperty); }
            set { SetValue(TempCrystalProperty, value); }
        }

        public static readonly DependencyProperty TempWaterProperty =
            DependencyProperty.Register("TempWater", typeof(float), typeof(LidarControlPanel),
            new PropertyMetadata(0f));

        public float TempWater
        {
            get { return (float)GetValue(TempWaterProperty); }
            set { SetValue(TempWaterProperty, value); }
        }

        /// <summary>
        /// Overriding the default style key makes WPF look up the default style keyed by this type
        /// in the theme dictionaries; that style supplies the template whose parts OnApplyTemplate
        /// looks for.
        /// </summary>
        static LidarControlPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LidarControlPanel),
                new FrameworkPropertyMetadata(typeof(LidarControlPanel)));
        }

        /// <summary>
        /// FindName with this control as the templated parent searches the applied template's name
        /// scope for the named parts.
        /// </summary>
        public override void OnApplyTemplate()
        {
            this._btnAcq = Template.FindName("btnCtrl", this) as Button;
            this._btnAutoPeak = Template.FindName("btnAutoPeak", this) as Button;
            this._cbxTotalTime = Template.FindName("cbxSelectTotalTime", this) as ComboBox;
            this._cbxTime = Template.FindName("cbxSelectTime", this) as ComboBox;
            this._cbxFreq = Template.FindName("cbxSelectFrequency", this) as ComboBox;
            this._cbxResolution = Template.FindName("cbxSelectResolution", this) as ComboBox;
            // The template must provide a Button named btnCtrl; the handler is attached with no
            // null check.
            _btnAcq.Click += new RoutedEventHandler(_btnAcq_Click);
            // The flag is set before the two updates so that UpdateInputsStates passes its guard
            // and sets the enabled state for the current ConnectionState and AcquisitionStatu.
            this._isTemplated = true;
            UpdateConnectionVisual();
            UpdateInputsStates();
        }

        /// <summary>
        /// Clicks count only while connected. Idle or Invalid means no acquisition is running, so
        /// the click asks to start; any other status asks to stop. For example, Working raises
        /// RequestStopAcq.
        /// </summary>
        private void _btnAcq_Click(object sender, RoutedEventArgs e)
        {
            if (this.ConnectionState != ConnectionState.Connected) return;

            if (AcquisitionStatu == ItemStatu.Idle || AcquisitionStatu == ItemStatu.Invalid)
            {
                // Raising an event that has no subscribers would throw, so each event is checked
                // for null first.
                if (RequestStartAcq != null)
                    RequestStartAcq(this,new EventArgs());
            }
            else
            {
                if(RequestStopAcq!=null)
                RequestStopAcq(this, new EventArgs());
            }
        }


        /// <summary>
        /// Only Connected maps to the "Connected" state. Disconnected and every other value map to
        /// "NotConnected". The true argument lets the template play transitions.
        /// </summary>
        private void UpdateConnectionVisual()
        {
            switch (this.ConnectionState)
            {
                case ConnectionState.Connected:
                    VisualStateManager.GoToState(this, "Connected", true);
                    break;
                default:
                    VisualStateManager.GoToState(this, "NotConnected", true);
                    break;
            }
        }

        private void UpdateInputsStates()
        {
            // The part fields are null before the template is applied, so the method returns until
            // OnApplyTemplate has set the flag.
            if (!_isTemplated) return;

            // The four selectors are enabled only while connected and in Idle or Invalid. The
            // button stays enabled whenever connected, so a running acquisition can be stopped.
            if (this.ConnectionState == ConnectionState.Connected &&
                (AcquisitionStatu == ItemStatu.Idle || AcquisitionStatu == ItemStatu.Invalid))
            {
                _btnAcq.IsEnabled=true;
                _cbxTotalTime.IsEnabled=true;
                _cbxTime.IsEnabled=true;
                _cbxFreq.IsEnabled=true;
                _cbxResolution.IsEnabled=true;
            }
            else
            {
                // When connected and running, only the button stays on so that it can send the
                // stop request. When disconnected, everything is off.
                _btnAcq.IsEnabled = this.ConnectionState == ConnectionState.Connected;
                _cbxTotalTime.IsEnabled = false;
                _cbxTime.IsEnabled = false;
                _cbxFreq.IsEnabled = false;
                _cbxResolution.IsEnabled = false;
            }
        }
    }
}
