/*
 * Implements a templated WPF control that serves as a lidar acquisition panel. It exposes
 * dependency properties for connection state, acquisition status, acquisition parameters and
 * read-only style device readings, and the control template binds to them. Once OnApplyTemplate
 * has found the named template parts, property-changed callbacks keep those parts in step. They
 * switch the connection visual state, enable or disable the button and combo boxes, and resize the
 * parameter columns for the detect mode. The panel does not run acquisitions itself. Its button
 * raises RequestStartAcq or RequestStopAcq, and the host is expected to feed the resulting status
 * back through AcquisitionStatu.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;

using AVORS.OzData;

using LidarWare.Tools;

namespace OzLidarRemoter.App
{
    /// <summary>
    /// These attributes declare the state names and groups the template may define, and the names
    /// must match the template's VisualState names exactly as spelled here. The shown code only
    /// moves between the ConnectionStates pair, in UpdateConnectionVisual.
    /// </summary>
    [TemplateVisualState(Name = "Unkonwn", GroupName = "AcqusitionStates")]
    [TemplateVisualState(Name = "Idle", GroupName = "AcqusitionStates")]
    [TemplateVisualState(Name = "Invalid", GroupName = "AcqusitionStates")]
    [TemplateVisualState(Name = "Working", GroupName = "AcqusitionStates")]
    [TemplateVisualState(Name = "Initializing", GroupName = "AcqusitionStates")]
    [TemplateVisualState(Name = "Connected", GroupName = "ConnectionStates")]
    [TemplateVisualState(Name = "NotConnected", GroupName = "ConnectionStates")]
    public class LitronLidarControlPanel : Control
    {
        /// <summary>
        /// These are the fixed choices for acquisition time, in seconds, ordered from 1 to 1800.
        /// The array is a plain field rather than a dependency property, so editing it raises no
        /// change notification and any binding to it will not refresh.
        /// </summary>
        private double[] _acquisitionTimeSelections = new double[] { 1, 5, 10, 20, 30, 60, 180, 300, 600, 900, 1200, 1800 };

        /// <summary>
        /// The static constructor runs once per type, before any instance is created, so the style
        /// key override below applies to every panel.
        /// </summary>
        static LitronLidarControlPanel()
        {
            // Makes WPF look up the default style, and so the template, keyed by this type.
            // Without it the control would use Control's style, and OnApplyTemplate would have
            // none of the named parts it relies on.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LitronLidarControlPanel), new FrameworkPropertyMetadata(typeof(LitronLidarControlPanel)));
        }

        #region Binding Dependency Property

        /// <summary>
        /// The default is Disconnected, so a new panel starts in the NotConnected visual state with
        /// every input disabled once it is templated.
        /// </summary>
        public static readonly DependencyProperty ConnectionStateProperty = DependencyProperty.Register(
                                      "ConnectionState", typeof(ConnectionState), typeof(LitronLidarControlPanel),
                                      new UIPropertyMetadata(ConnectionState.Disconnected, OnConnectionStatePropertyChanged));

        /// <summary>
        /// Get or Set the ConnectionState of the control.
        /// </summary>
        public ConnectionState ConnectionState
        {
            get { return (ConnectionState)GetValue(ConnectionStateProperty); }
            // Bindings and animations call SetValue directly and skip this setter, which is why
            // all reaction logic lives in the static change callbacks rather than in the property
            // wrappers.
            set { SetValue(ConnectionStateProperty, value); }
        }

        /// <summary>
        /// The connection visual is updated first, then the enabled states, because the
        /// enabled-state logic depends on both ConnectionState and AcquisitionStatu. The callback
        /// fires only when the value actually changes, so setting the same state again does
        /// nothing.
        /// </summary>
        static void OnConnectionStatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((LitronLidarControlPanel)sender).UpdateConnectionVisual();
            ((LitronLidarControlPanel)sender).UpdateInputsStates();
        }

        /// <summary>
        /// The default is Ready, one of the two statuses (with Invalid) that the panel treats as
        /// not acquiring. That means inputs become editable as soon as the connection is
        /// established.
        /// </summary>
        public static readonly DependencyProperty AcquisitionStatuProperty = DependencyProperty.Register(
                                      "AcquisitionStatu", typeof(ItemStatu), typeof(LitronLidarControlPanel),
                                      new UIPropertyMetadata(ItemStatu.Ready, OnAcquisitionStatuPropertyChanged));

        /// <summary>
        /// Get or Set the AcquisitionStatu.
        /// </summary>
        [Category("AcquisitionStates")]
        public ItemStatu AcquisitionStatu
        {
            get { return (ItemStatu)GetValue(AcquisitionStatuProperty); }
            set { SetValue(AcquisitionStatuProperty, value); }
        }

        /// <summary>
        /// A status change only affects which inputs are enabled. The connection visual state
        /// depends on ConnectionState alone and is left untouched.
        /// </summary>
        static void OnAcquisitionStatuPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((LitronLidarControlPanel)sender).UpdateInputsStates();
        }

        /// <summary>
        /// Has no change callback, so the value is only shown through template bindings and does
        /// not influence any logic here. The default is 0.
        /// </summary>
        public static readonly DependencyProperty AcquisitionProgressProperty = DependencyProperty.Register(
                                      "AcquisitionProgress", typeof(int), typeof(LitronLidarControlPanel),
                                      new UIPropertyMetadata(0));

        [Category("AcquisitionStates")]
        public int AcquisitionProgress
        {
            get { return (int)GetValue(AcquisitionProgressProperty); }
            set { SetValue(AcquisitionProgressProperty, value); }
        }

        /// <summary>
        /// Get or Set the Mode.
        /// </summary>
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register("Mode", typeof(OzDetectMode),
                                                                  typeof(LitronLidarControlPanel),
                                                                  new PropertyMetadata(OzDetectMode.SINGLE_POINT, OnModePropertyChanged));

        /// <summary>
        /// Get or Set the Mode.
        /// </summary>
        [Category("Parameters")]
        public OzDetectMode Mode
        {
            get { return (OzDetectMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        /// <summary>
        /// Forwards mode changes to the column layout update. Before the template is applied that
        /// update returns early, and OnApplyTemplate applies the current mode later.
        /// </summary>
        static void OnModePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((LitronLidarControlPanel)sender).UpdateViewByDetectMode();
        }

        /// <summary>
        /// Resizes the parameter columns to match the detect mode. Single point and line modes show
        /// three columns 80 wide and hide total time. Multiple points mode narrows the three
        /// columns to 60 and shows a fourth 60-wide total-time column, so the four together take
        /// 240 in place of the 240 used by three. A mode value not listed here leaves the widths as
        /// they were.
        /// </summary>
        void UpdateViewByDetectMode()
        {
            // The grid fields stay null until OnApplyTemplate has found them, so touching them any
            // earlier would throw.
            if (!_isTemplated)
                return;

            switch (Mode)
            {
                case OzDetectMode.SINGLE_POINT:
                                _gridResolution.Width = 80;
                                _gridAcquisitionTime.Width = 80;
                                _gridFrequency.Width = 80;
                                // Collapsed, rather than Hidden, removes the total-time column
                                // from layout entirely, so it reserves no space in the single
                                // point layout.
                                _gridAcquisitionTotalTime.Visibility = Visibility.Collapsed;
                    break;
                case OzDetectMode.MULTIPLE_POINTS:
                                _gridResolution.Width = 60;
                                _gridAcquisitionTime.Width = 60;
                                _gridFrequency.Width = 60;
                                // The total-time width is set only in this branch because the
                                // column is collapsed in every other mode.
                                _gridAcquisitionTotalTime.Width = 60;
                                _gridAcquisitionTotalTime.Visibility = Visibility.Visible;
                    break;
                case OzDetectMode.LINE:
                                _gridResolution.Width = 80;
                                _gridAcquisitionTime.Width = 80;
                                _gridFrequency.Width = 80;
                                _gridAcquisitionTotalTime.Visibility = Visibility.Collapsed;
                    break;
            }
        }


        /// <summary>
        /// Get the AcquisitionTime Selections as second. (UI selections)
        /// </summary>
        [Category("OperationOptions")]
        public double[] AcquisitionTimeSelections
        {
            // Returns the field itself, so callers share the one array instance and any element
            // they change is seen by the panel and its template.
            get { return _acquisitionTimeSelections; }
        }

        /// <summary>
        /// Get or Set the Resolution Selections (float, Editable combox).
        /// </summary>
        public static readonly DependencyProperty ResolutionSelectionsProperty =
                                                                DependencyProperty.Register("ResolutionSelections",
                                                                typeof(float[]), typeof(LitronLidarControlPanel),
                                                                new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Get or Set the Resolution Selections (float, Editable combox).
        /// </summary>
        [Category("OperationOptions")]
        public float[] ResolutionSelections
        {
            // The default is null, and no callback or validation is attached. A template list
            // bound to this shows nothing until the host supplies an array.
            get { return (float[])GetValue(ResolutionSelectionsProperty); }
            set { SetValue(ResolutionSelectionsProperty, value); }
        }


        /// <summary>
        /// Get or Set the Frequency Selections (float).
        /// </summary>
        public static readonly DependencyProperty FreqSelectionsProperty =
                                                                DependencyProperty.Register("FreqSelections",
                                                                typeof(float[]), typeof(LitronLidarControlPanel),
                                                                new UIPropertyMetadata(null));
        /// <summary>
        /// Get or Set the Frequency Selections (float).
        /// </summary>
        [Category("OperationOptions")]
        public float[] FreqSelections
        {
            // Like ResolutionSelections, this defaults to null and is only consumed by the
            // template. Nothing here checks that SelectedFrequency is one of its entries.
            get { return (float[])GetValue(FreqSelectionsProperty); }
            set { SetValue(FreqSelectionsProperty, value); }
        }

        /// <summary>
        /// Get or Set the frequency. (float, Display Hz unit)
        /// </summary>
        public static readonly DependencyProperty SelectedFrequencyProperty = DependencyProperty.Register(
                                                                "SelectedFrequency", typeof(float), typeof(LitronLidarControlPanel),
                                                                new FrameworkPropertyMetadata(10f));

        /// <summary>
        /// Get or Set the frequency. (float, Display Hz unit)
        /// </summary>
        [Category("Parameters")]
        public float SelectedFrequency
        {
            // Defaults to 10 and has no callback. The panel does not pass this value anywhere
            // itself, and the host reads it when handling RequestStartAcq.
            get { return (float)GetValue(SelectedFrequencyProperty); }
            set { SetValue(SelectedFrequencyProperty, value); }
        }


        /// <summary>
        /// Get or Set the Acquisition time. (int, Display Second unit)
        /// </summary>
        public static readonly DependencyProperty AcquisitionTimeProperty = DependencyProperty.Register(
                                                                                "AcquisitionTime", typeof(int), typeof(LitronLidarControlPanel),
                                                                                new FrameworkPropertyMetadata(1));

        /// <summary>
        /// Get or Set the Acquisition time. (int, Display Second unit)
        /// </summary>
        [Category("Parameters")]
        public int AcquisitionTime
        {
            // Defaults to 1 and has no callback. The value is kept as an int even though
            // AcquisitionTimeSelections holds doubles.
            get { return (int)GetValue(AcquisitionTimeProperty); }
            set { SetValue(AcquisitionTimeProperty, value); }
        }


        /// <summary>
        /// Get or Set the totalTime. (int, Display Second unit)
        /// </summary>
        public static readonly DependencyProperty AcquisitionTotalTimeProperty = DependencyProperty.Register(
                                                                                "AcquisitionTotalTime", typeof(int), typeof(LitronLidarControlPanel),
                                                                                new FrameworkPropertyMetadata(1));

        /// <summary>
        /// Get or Set the totalTime. (int, Display Second unit)
        /// </summary>
        [Category("Parameters")]
        public int AcquisitionTotalTime
        {
            // Defaults to 1. Its column is visible only in MULTIPLE_POINTS mode, but the value is
            // kept in every mode.
            get { return (int)GetValue(AcquisitionTotalTimeProperty); }
            set { SetValue(AcquisitionTotalTimeProperty, value); }
        }

        /// <summary>
        /// Get or Set the Resolution (line/rad).
        /// </summary>
        public static readonly DependencyProperty ResolutionProperty =
                                                                DependencyProperty.Register("Resolution", typeof(float), typeof(LitronLidarControlPanel),
                                                                new FrameworkPropertyMetadata(15f));

        /// <summary>
        /// Get or Set the Resolution (line/rad).
        /// </summary>
        [Category("Parameters")]
        public float Resolution
        {
            // Defaults to 15 and, like the other parameters, is neither range-checked nor coerced,
            // so any float the template or host writes is accepted.
            get { return (float)GetValue(ResolutionProperty); }
            set { SetValue(ResolutionProperty, value); }
        }


        /// <summary>
        /// Get or Set the DevConsumption.
        /// </summary>
        public static readonly DependencyProperty DevConsumptionProperty =
                                                                        DependencyProperty.Register("DevConsumption",
                                                                        typeof(float), typeof(LitronLidarControlPanel),
                                                                        new UIPropertyMetadata(0.0f));

        /// <summary>
        /// Get or Set the DevConsumption
        /// </summary>
        public float DevConsumption
        {
            // A display-only value with no callback. The panel never reads it.
            get { return (float)GetValue(DevConsumptionProperty); }
            set { SetValue(DevConsumptionProperty, value); }
        }


        /// <summary>
        /// Get or Set the IsSystemOn.
        /// </summary>
        public static readonly DependencyProperty IsSystemOnProperty =
                                                                DependencyProperty.Register("IsSystemOn", typeof(bool),
                                                                typeof(LitronLidarControlPanel),
                                                                new PropertyMetadata(false));
        /// <summary>
        /// Get or Set the IsSystemOn
        /// </summary>
        public bool IsSystemOn
        {
            // This flag and the five that follow it (pump, laser, shutter, water flow, key)
            // default to false and carry no callbacks. They exist only for the template to show
            // device status, and no logic in the panel reads them.
            get { return (bool)GetValue(IsSystemOnProperty); }
            set { SetValue(IsSystemOnProperty, value); }
        }


        /// <summary>
        /// Get or Set the IsPumpOn.
        /// </summary>
        public static readonly DependencyProperty IsPumpOnProperty =
                                                                DependencyProperty.Register("IsPumpOn", typeof(bool),
                                                                typeof(LitronLidarControlPanel),
                                                                new PropertyMetadata(false));
        /// <summary>
        /// Get or Set the IsPumpOn
        /// </summary>
        public bool IsPumpOn
        {
            get { return (bool)GetValue(IsPumpOnProperty); }
            set { SetValue(IsPumpOnProperty, value); }
        }


        /// <summary>
        /// Get or Set the IsLaserOn.
        /// </summary>
        public static readonly DependencyProperty IsLaserOnProperty =
                                                                DependencyProperty.Register("IsLaserOn", typeof(bool),
                                                                typeof(LitronLidarControlPanel),
                                                                new PropertyMetadata(false));
        /// <summary>
        /// Get or Set the IsLaserOn
        /// </summary>
        public bool IsLaserOn
        {
            get { return (bool)GetValue(IsLaserOnProperty); }
            set { SetValue(IsLaserOnProperty, value); }
        }


        /// <summary>
        /// Get or Set the IsShutterOpen.
        /// </summary>
        public static readonly DependencyProperty IsShutterOpenProperty =
                                                                DependencyProperty.Register("IsShutterOpen", typeof(bool),
                                                                typeof(LitronLidarControlPanel),
                                                                new PropertyMetadata(false));
        /// <summary>
        /// Get or Set the IsShutterOpen
        /// </summary>
        public bool IsShutterOpen
        {
            get { return (bool)GetValue(IsShutterOpenProperty); }
            set { SetValue(IsShutterOpenProperty, value); }
        }



        /// <summary>
        /// Get or Set the IsWaterFlow.
        /// </summary>
        public static readonly DependencyProperty IsWaterFlowProperty =
                                                                DependencyProperty.Register("IsWaterFlow", typeof(bool),
                                                                typeof(LitronLidarControlPanel),
                                                                new PropertyMetadata(false));

        /// <summary>
        /// Get or Set the IsWaterFlow
        /// </summary>
        public bool IsWaterFlow
        {
            get { return (bool)GetValue(IsWaterFlowProperty); }
            set { SetValue(IsWaterFlowProperty, value); }
        }


        /// <summary>
        /// Get or Set the IsKeyOn.
        /// </summary>
        public static readonly DependencyProperty IsKeyOnProperty =
                                                                DependencyProperty.Register("IsKeyOn",
                                                                typeof(bool), typeof(LitronLidarControlPanel),
                                                                new PropertyMetadata(false));
        /// <summary>
        /// Get or Set the IsKeyOn
        /// </summary>
        public bool IsKeyOn
        {
            // The key flag does not gate the acquisition button. Only ConnectionState and
            // AcquisitionStatu decide what is enabled.
            get { return (bool)GetValue(IsKeyOnProperty); }
            set { SetValue(IsKeyOnProperty, value); }
        }


        /// <summary>
        /// Get or Set the MaxLaserShot.
        /// </summary>
        public static readonly DependencyProperty MaxLaserShotProperty =
                                                                DependencyProperty.Register("MaxLaserShot",
                                                                typeof(int), typeof(LitronLidarControlPanel),
                                                                new UIPropertyMetadata(0, OnLaserShotPropertyChanged));

        /// <summary>
        /// Get or Set the MaxLaserShot
        /// </summary>
        public int MaxLaserShot
        {
            // Shares its change callback with LaserShot, so LaserAgePercent is recomputed whenever
            // either of the two values changes.
            get { return (int)GetValue(MaxLaserShotProperty); }
            set { SetValue(MaxLaserShotProperty, value); }
        }


        /// <summary>
        /// Get or Set the LaserShot.
        /// </summary>
        public static readonly DependencyProperty LaserShotProperty =
                                                                DependencyProperty.Register("LaserShot", typeof(int), typeof(LitronLidarControlPanel),
                                                                new UIPropertyMetadata(0, OnLaserShotPropertyChanged));
        /// <summary>
        /// Get or Set the LaserShot
        /// </summary>
        public int LaserShot
        {
            // Each new shot count from the host triggers the age calculation in
            // OnLaserShotChanged.
            get { return (int)GetValue(LaserShotProperty); }
            set { SetValue(LaserShotProperty, value); }
        }


        /// <summary>
        /// Get or Set the LaserAgePercent.
        /// </summary>
        public static readonly DependencyProperty LaserAgePercentProperty =
                                                                DependencyProperty.Register("LaserAgePercent",
                                                                typeof(int), typeof(LitronLidarControlPanel),
                                                                new UIPropertyMetadata(0));
        /// <summary>
        /// Get or Set the LaserAgePercent
        /// </summary>
        public int LaserAgePercent
        {
            // Written by OnLaserShotChanged, so any value set directly here is overwritten the
            // next time LaserShot or MaxLaserShot changes.
            get { return (int)GetValue(LaserAgePercentProperty); }
            set { SetValue(LaserAgePercentProperty, value); }
        }

        /// <summary>
        /// A static callback cannot reach instance state, so it casts the sender back to the panel
        /// to run the recalculation.
        /// </summary>
        static void OnLaserShotPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((LitronLidarControlPanel)sender).OnLaserShotChanged();
        }

        /// <summary>
        /// Computes the percentage of shot life remaining. For example, with MaxLaserShot 1000 and
        /// LaserShot 250 the result is (750 * 100f / 1000) = 75. With LaserShot 1000 it is 0, and a
        /// LaserShot above the maximum gives a negative percentage.
        /// </summary>
        void OnLaserShotChanged()
        {
            // A zero maximum, which is the default, would make the division below meaningless, so
            // the percentage is forced to 0 instead.
            if (MaxLaserShot == 0)
            {
                LaserAgePercent = 0;
                return;
            }
            // Multiplying by 100f turns the expression into float arithmetic, so large shot counts
            // do not overflow int during the multiply. The cast truncates toward zero, so 99.9
            // becomes 99.
            LaserAgePercent = (int)((MaxLaserShot - LaserShot) * 100f / MaxLaserShot);
        }


        /// <summary>
        /// Get or Set the Energy266.
        /// </summary>
        public static readonly DependencyProperty Energy266Property =
                                                                DependencyProperty.Register("Energy266", typeof(float), typeof(LitronLidarControlPanel),
                                                                new PropertyMetadata(0.0f));
        /// <summary>
        /// Get or Set the Energy266
        /// </summary>
        public float Energy266
        {
            // This energy reading and the two after it are display-only floats that default to 0
            // and have no callbacks.
            get { return (float)GetValue(Energy266Property); }
            set { SetValue(Energy266Property, value); }
        }


        /// <summary>
        /// Get or Set the Energy289.
        /// </summary>
        public static readonly DependencyProperty Energy289Property =
                                                                DependencyProperty.Register("Energy289", typeof(float), typeof(LitronLidarControlPanel),
                                                                new PropertyMetadata(0.0f));
        /// <summary>
        /// Get or Set the Energy289
        /// </summary>
        public float Energy289
        {
            get { return (float)GetValue(Energy289Property); }
            set { SetValue(Energy289Property, value); }
        }


        /// <summary>
        /// Get or Set the Energy316.
        /// </summary>
        public static readonly DependencyProperty Energy316Property =
                                                                DependencyProperty.Register("Energy316", typeof(float), typeof(LitronLidarControlPanel),
                                                                new PropertyMetadata(0.0f));
        /// <summary>
        /// Get or Set the Energy316
        /// </summary>
        public float Energy316
        {
            get { return (float)GetValue(Energy316Property); }
            set { SetValue(Energy316Property, value); }
        }


        /// <summary>
        /// Get or Set the LaserFreq.
        /// </summary>
        public static readonly DependencyProperty LaserFreqProperty =
                                                                DependencyProperty.Register("LaserFreq", typeof(float), typeof(LitronLidarControlPanel),
                                                                new PropertyMetadata(0.0f));
        /// <summary>
        /// Get or Set the LaserFreq
        /// </summary>
        public float LaserFreq
        {
            // A reported laser frequency shown by the template. It is separate from
            // SelectedFrequency, and nothing here keeps the two in sync.
            get { return (float)GetValue(LaserFreqProperty); }
            set { SetValue(LaserFreqProperty, value); }
        }


        /// <summary>
        /// Get or Set the TempCrystal.
        /// </summary>
        public static readonly DependencyProperty TempCrystalProperty =
                                                                DependencyProperty.Register("TempCrystal", typeof(float), typeof(LitronLidarControlPanel),
                                                                new PropertyMetadata(0.0f));
        /// <summary>
        /// Get or Set the TempCrystal
        /// </summary>
        public float TempCrystal
        {
            // Temperature readings, this one and TempWater, are display-only and the panel applies
            // no thresholds or checks to them.
            get { return (float)GetValue(TempCrystalProperty); }
            set { SetValue(TempCrystalProperty, value); }
        }


        /// <summary>
        /// Get or Set the TempWater.
        /// </summary>
        public static readonly DependencyProperty TempWaterProperty =
                                                                DependencyProperty.Register("TempWater", typeof(float), typeof(LitronLidarControlPanel),
                                                                new PropertyMetadata(0.0f));
        /// <summary>
        /// Get or Set the TempWater
        /// </summary>
        public float TempWater
        {
            get { return (float)GetValue(TempWaterProperty); }
            set { SetValue(TempWaterProperty, value); }
        }
        #endregion
                

        /// <summary>
        /// Request start acquisition
        /// </summary>
        public event EventHandler RequestStartAcq;
        /// <summary>
        /// Request stop acquisition
        /// </summary>
        public event EventHandler RequestStopAcq;

        /// <summary>
        /// Finds the template parts by name. The `as` casts yield null for a missing or differently
        /// typed part. The template therefore needs a Button named btnCtrl for the handler hookup
        /// below, the four combo boxes for UpdateInputsStates, and the four grids for
        /// UpdateViewByDetectMode.
        /// </summary>
        public override void OnApplyTemplate()
        {
            _btnAcq = Template.FindName("btnCtrl", this) as Button;
            _btnAutoPeak = Template.FindName("btnAutoPeak", this) as Button;
            _cbxTotalTime = Template.FindName("cbxSelectTotalTime", this) as ComboBox;
            _cbxTime = Template.FindName("cbxSelectTime", this) as ComboBox;
            _cbxFreq = Template.FindName("cbxSelectFrequency", this) as ComboBox;
            _cbxResolution = Template.FindName("cbxSelectResolution", this) as ComboBox;

            _gridResolution = Template.FindName("gridResolution", this) as Grid;
            _gridFrequency = Template.FindName("gridFrequency", this) as Grid;
            _gridAcquisitionTime = Template.FindName("gridAcquisitionTime", this) as Grid;
            _gridAcquisitionTotalTime = Template.FindName("gridAcquisitionTotalTime", this) as Grid;

            // The click handler attaches to the button instance found in this template, and it is
            // the only route from the UI to the start and stop events.
            _btnAcq.Click += _btnAcq_Click;
            

            // The flag must be set before the update calls below, because each of them returns
            // early while it is false.
            _isTemplated = true;

            // Property values set before the template existed found their callbacks returning
            // early. These three calls bring the parts in line with the current Mode,
            // ConnectionState and AcquisitionStatu.
            UpdateViewByDetectMode();

            UpdateConnectionVisual();
            UpdateInputsStates();

        }

        /// <summary>
        /// Turns one button into a start/stop toggle based on AcquisitionStatu. Ready or Invalid
        /// requests a start, and any other status, such as an acquisition in progress, requests a
        /// stop. The panel does not change AcquisitionStatu itself, so the host must update it
        /// after handling the request.
        /// </summary>
        private void _btnAcq_Click(object sender, RoutedEventArgs e)
        {
            // A click while not connected is ignored even if the button were enabled, so no
            // request reaches the host without a connection.
            if (ConnectionState != ConnectionState.Connected)
                return;

            if (AcquisitionStatu == ItemStatu.Ready || AcquisitionStatu == ItemStatu.Invalid)
            {
                // The null check covers the case of no subscribers. Calling a null event delegate
                // would throw.
                if (RequestStartAcq != null)
                    RequestStartAcq(this, new EventArgs());
            }
            else
            {
                if (RequestStopAcq != null)
                    RequestStopAcq(this, new EventArgs());
            }
        }

        /// <summary>
        /// Stays false until OnApplyTemplate has assigned the part fields, and it guards the
        /// methods that dereference them.
        /// </summary>
        bool _isTemplated = false;

        /// <summary>
        /// These fields are filled by OnApplyTemplate and remain null until then. _btnAcq and the
        /// four combo boxes are the inputs that UpdateInputsStates enables and disables together.
        /// </summary>
        private Button _btnAcq = null;
        private Button _btnAutoPeak = null;
        private ComboBox _cbxTotalTime = null;
        private ComboBox _cbxTime = null;
        private ComboBox _cbxFreq = null;
        private ComboBox _cbxResolution = null;


        /// <summary>
        /// These are the layout columns resized and shown or hidden by UpdateViewByDetectMode.
        /// </summary>
        private Grid _gridResolution = null;
        private Grid _gridFrequency = null;
        private Grid _gridAcquisitionTime = null;
        private Grid _gridAcquisitionTotalTime = null;



        /// <summary>
        /// Maps the connection state onto the ConnectionStates visual group. Connected goes to
        /// Connected, and every other value, including the default Disconnected, goes to
        /// NotConnected.
        /// </summary>
        private void UpdateConnectionVisual()
        {
            switch (ConnectionState)
            {
                case ConnectionState.Connected:
                    // Passing true lets the template play any transitions it defines between the
                    // two states, instead of jumping straight to the new one.
                    VisualStateManager.GoToState(this, "Connected", true);
                    break;
                default:
                    VisualStateManager.GoToState(this, "NotConnected", true);
                    break;
            }
        }

        /// <summary>
        /// The four selection boxes are editable only while connected and not acquiring (Ready or
        /// Invalid). The acquisition button stays enabled whenever connected, so it can also stop.
        /// </summary>
        private void UpdateInputsStates()
        {
            // The property callbacks can run before the template is applied, when the button and
            // combo box fields are still null.
            if (!_isTemplated)
                return;

            // Both conditions are needed. Being connected alone is not enough, because parameters
            // must not change while an acquisition is running.
            if (ConnectionState == ConnectionState.Connected &&
                (AcquisitionStatu == ItemStatu.Ready || AcquisitionStatu == ItemStatu.Invalid))
            {
                _btnAcq.IsEnabled = true;
                _cbxTotalTime.IsEnabled = true;
                _cbxTime.IsEnabled = true;
                _cbxFreq.IsEnabled = true;
                _cbxResolution.IsEnabled = true;
            }
            else
            {
                // While connected but acquiring, the button stays enabled so the running
                // acquisition can be stopped, and only the parameter boxes are locked. When
                // disconnected, everything is disabled.
                _btnAcq.IsEnabled = ConnectionState == ConnectionState.Connected;
                _cbxTotalTime.IsEnabled = false;
                _cbxTime.IsEnabled = false;
                _cbxFreq.IsEnabled = false;
                _cbxResolution.IsEnabled = false;
            }

        }
    }
}
