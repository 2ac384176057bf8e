/*
 * Acquisition control panel for a lidar device, built as a templated WPF control. Dependency
 * properties carry connection state, acquisition status, detect mode, parameter choices and laser
 * telemetry, and their change callbacks update named template parts. OnApplyTemplate looks those
 * parts up and marks the control as templated. Until then the mode and input updates return early,
 * so OnApplyTemplate runs every update once to show values set earlier. One acquisition button
 * raises RequestStartAcq or RequestStopAcq depending on AcquisitionStatu, a second button raises
 * RequestStartAPM, and the laser shot counters feed a derived LaserAgePercent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LidarWare.Tools;

namespace OzLidarRemoter.App {
	/// <summary>
	/// Of these states, the code below only enters Connected and NotConnected; the acquisition
	/// group is declared for the template but not switched here.
	/// </summary>
	[TemplateVisualState(GroupName="AcqusitionStates",Name="Unkonwn")]
	[TemplateVisualState(GroupName="AcqusitionStates",Name="Idle")]
	[TemplateVisualState(GroupName="AcqusitionStates",Name="Invalid")]
	[TemplateVisualState(GroupName="AcqusitionStates",Name="Working")]
	[TemplateVisualState(GroupName="AcqusitionStates",Name="Initializing")]
	[TemplateVisualState(GroupName="ConnectionStates",Name="Connected")]
	[TemplateVisualState(GroupName="ConnectionStates",Name="NotConnected")]
	public class QSmartLidarControlPanel:Control {

    #region DependencyProperies

		/// <summary>
		/// Points the default style key at this type, so the control takes its ControlTemplate from
		/// the theme style keyed by this class rather than from Control's style; the named parts
		/// looked up in OnApplyTemplate come from that template.
		/// </summary>
		static QSmartLidarControlPanel() {
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(QSmartLidarControlPanel), new FrameworkPropertyMetadata(typeof(QSmartLidarControlPanel)));
		}
    public ConnectionState ConnectionState {
      get { return (ConnectionState)GetValue(ConnectionStateProperty); }
      set { SetValue(ConnectionStateProperty, value); }
    }
    /// <summary>
    /// Defaults to Disconnected; each change refreshes both the Connected/NotConnected visual state
    /// and which inputs are enabled.
    /// </summary>
    public static readonly DependencyProperty ConnectionStateProperty =
        DependencyProperty.Register("ConnectionState", typeof(ConnectionState), typeof(QSmartLidarControlPanel), new UIPropertyMetadata(ConnectionState.Disconnected, OnConnectionStatePropertyChanged));
    private static void OnConnectionStatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
      ((QSmartLidarControlPanel)sender).UpdateConnectionVisual();
      ((QSmartLidarControlPanel)sender).UpdateInputsStates();
    }
    [System.ComponentModel.Category("AcquisitionStates")]
    public LidarWare.Tools.ItemStatu AcquisitionStatu
    {
      get { return (LidarWare.Tools.ItemStatu)GetValue(AcquisitionStatuProperty); }
      set { SetValue(AcquisitionStatuProperty, value); }
    }
    /// <summary>
    /// Defaults to Idle. A change only re-evaluates which inputs are enabled; the visual state is
    /// left alone, because UpdateConnectionVisual looks only at ConnectionState.
    /// </summary>
    public static readonly DependencyProperty AcquisitionStatuProperty =
        DependencyProperty.Register("AcquisitionStatu", typeof(LidarWare.Tools.ItemStatu), typeof(QSmartLidarControlPanel), new UIPropertyMetadata(ItemStatu.Idle, OnAcquisitionStatuPropertyChanged));
    private static void OnAcquisitionStatuPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
      ((QSmartLidarControlPanel)sender).UpdateInputsStates();
    }
    [System.ComponentModel.Category("AcquisitionStates")]
    public int AcquisitionProgress
    {
      get { return (int)GetValue(AcquisitionProgressProperty); }
      set { SetValue(AcquisitionProgressProperty, value); }
    }
    /// <summary>
    /// Has no change callback, so setting it triggers no update inside this class.
    /// </summary>
    public static readonly DependencyProperty AcquisitionProgressProperty =
        DependencyProperty.Register("AcquisitionProgress", typeof(int), typeof(QSmartLidarControlPanel), new UIPropertyMetadata(0));
    /// <summary>
    /// The duration choices are exposed through a plain CLR property, not a dependency property, so
    /// they raise no change notification. The getter returns this same array, so a caller that
    /// writes into it changes the choices for this control.
    /// </summary>
    double[] _acquisitionTimeSelections = new double[] { 1,5,10,20,30,60,180,300,600,900,1200,1800 };//秒
    [System.ComponentModel.Category("OperationOptions")]
    public double[] AcquisitionTimeSelections
    {
      get { return _acquisitionTimeSelections; }
    }
    /// <summary>
    /// Null until a caller assigns an array, so unlike AcquisitionTimeSelections the resolution
    /// choices come entirely from outside.
    /// </summary>
    [System.ComponentModel.Category("OperationOptions")]
    public float[] ResolutionSelections
    {
      get { return (float[])GetValue(ResolutionSelectionsProperty); }
      set { SetValue(ResolutionSelectionsProperty, value); }
    }
    public static readonly DependencyProperty ResolutionSelectionsProperty =
        DependencyProperty.Register("ResolutionSelections", typeof(float[]), typeof(QSmartLidarControlPanel), new FrameworkPropertyMetadata(null));

    [System.ComponentModel.Category("OperationOptions")]
    public float[] FreqSelections
    {
      get { return (float[])GetValue(FreqSelectionsProperty); }
      set { SetValue(FreqSelectionsProperty, value); }
    }
    public static readonly DependencyProperty FreqSelectionsProperty =
        DependencyProperty.Register("FreqSelections", typeof(float[]), typeof(QSmartLidarControlPanel), new UIPropertyMetadata(null));
 
    [System.ComponentModel.Category("Parameters")]
    public AVORS.OzData.OzDetectMode Mode
    {
      get { return (AVORS.OzData.OzDetectMode)GetValue(ModeProperty); }
      set { SetValue(ModeProperty, value); }
    }
    /// <summary>
    /// Defaults to SCAN; a change re-lays the parameter columns through UpdateViewByDetectMode.
    /// </summary>
    public static readonly DependencyProperty ModeProperty =
        DependencyProperty.Register("Mode", typeof(AVORS.OzData.OzDetectMode), typeof(QSmartLidarControlPanel),new PropertyMetadata(AVORS.OzData.OzDetectMode.SCAN, OnModePropertyChanged));

    private static void OnModePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
      ((QSmartLidarControlPanel)sender).UpdateViewByDetectMode();
    }
    /// <summary>
    /// Sizes the parameter columns for the detect mode. SCAN and SCAN_POINT use three columns 80
    /// wide and collapse the total-time column. POINT narrows all four columns to 60 and shows the
    /// total-time column, so 3 × 80 = 240 and 4 × 60 = 240 give the same combined width. Any other
    /// mode value leaves the previous widths unchanged.
    /// </summary>
    private void UpdateViewByDetectMode()
    {
      // The grid fields are null until OnApplyTemplate runs. That method calls this one again once
      // they are set, so a mode change made earlier still takes effect.
      if (!_isTemplated)
        return;
      switch (Mode)
      {
        case AVORS.OzData.OzDetectMode.SCAN:
          _gridResolution.Width = 80;
          _gridAcquisitionTime.Width = 80;
          _gridFrequency.Width = 80;
          _gridAcquisitionTotalTime.Visibility = System.Windows.Visibility.Collapsed;
          break;
        case AVORS.OzData.OzDetectMode.POINT:
          _gridResolution.Width = 60;
          _gridAcquisitionTime.Width = 60;
          _gridFrequency.Width = 60;
          _gridAcquisitionTotalTime.Width = 60;
          _gridAcquisitionTotalTime.Visibility = System.Windows.Visibility.Visible;
          break;
        case AVORS.OzData.OzDetectMode.SCAN_POINT:
          _gridResolution.Width = 80;
          _gridAcquisitionTime.Width = 80;
          _gridFrequency.Width = 80;
          _gridAcquisitionTotalTime.Visibility = System.Windows.Visibility.Collapsed;
          break;
      }
    }
    [System.ComponentModel.Category("Parameters")]
    public float SelectedFrequency
    {
      get { return (float)GetValue(SelectedFrequencyProperty); }
      set { SetValue(SelectedFrequencyProperty, value); }
    }
    /// <summary>
    /// The defaults are frequency 10, acquisition time 1, total time 1 and resolution 15. None of
    /// these has a callback, so they hold the selected values without driving any view update here.
    /// </summary>
    public static readonly DependencyProperty SelectedFrequencyProperty =
        DependencyProperty.Register("SelectedFrequency", typeof(float), typeof(QSmartLidarControlPanel), 
        new FrameworkPropertyMetadata((float)10));
    [System.ComponentModel.Category("Parameters")]
    public int AcquisitionTime
    {
      get { return (int)GetValue(AcquisitionTimeProperty); }
      set { SetValue(AcquisitionTimeProperty, value); }
    }
    public static readonly DependencyProperty AcquisitionTimeProperty =
        DependencyProperty.Register("AcquisitionTime", typeof(int), typeof(QSmartLidarControlPanel),
            new FrameworkPropertyMetadata(1));
    [System.ComponentModel.Category("Parameters")]
    public int AcquisitionTotalTime
    {
      get { return (int)GetValue(AcquisitionTotalTimeProperty); }
      set { SetValue(AcquisitionTotalTimeProperty, value); }
    }
    public static readonly DependencyProperty AcquisitionTotalTimeProperty =
        DependencyProperty.Register("AcquisitionTotalTime", typeof(int), typeof(QSmartLidarControlPanel),
            new FrameworkPropertyMetadata(1));
    [System.ComponentModel.Category("Parameters")]
    public float Resolution
    {
      get { return (float)GetValue(ResolutionProperty); }
      set { SetValue(ResolutionProperty, value); }
    }
    public static readonly DependencyProperty ResolutionProperty =
        DependencyProperty.Register("Resolution", typeof(float), typeof(QSmartLidarControlPanel),
        new FrameworkPropertyMetadata((float)15));
    public float DevConsumption
    {
      get { return (float)GetValue(DevConsumptionProperty); }
      set { SetValue(DevConsumptionProperty, value); }
    }
    public static readonly DependencyProperty DevConsumptionProperty =
        DependencyProperty.Register("DevConsumption", typeof(float), typeof(QSmartLidarControlPanel),
        new UIPropertyMetadata((float)0));
    public int LaserState
    {
      get { return (int)GetValue(LaserStateProperty); }
      set { SetValue(LaserStateProperty, value); }
    }
    /// <summary>
    /// LaserState and LaserAPMState both route to UpdateAPMBtn, so the APM button is re-evaluated
    /// whenever either of them changes.
    /// </summary>
    public static readonly DependencyProperty LaserStateProperty =
        DependencyProperty.Register("LaserState", typeof(int), typeof(QSmartLidarControlPanel),
        new UIPropertyMetadata(0,OnLaserStatePropertyChanged));
    private static void OnLaserStatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
      ((QSmartLidarControlPanel)sender).UpdateAPMBtn();
    }
    public int LaserAPMState
    {
      get { return (int)GetValue(LaserAPMStateProperty); }
      set { SetValue(LaserAPMStateProperty, value); }
    }
    public static readonly DependencyProperty LaserAPMStateProperty =
        DependencyProperty.Register("LaserAPMState", typeof(int), typeof(QSmartLidarControlPanel),
        new PropertyMetadata(0, OnLaserAPMStatePropertyChanged));
    private static void OnLaserAPMStatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
      ((QSmartLidarControlPanel)sender).UpdateAPMBtn();
    }
    public int MaxLaserShot
    {
      get { return (int)GetValue(MaxLaserShotProperty); }
      set { SetValue(MaxLaserShotProperty, value); }
    }
    /// <summary>
    /// MaxLaserShot and LaserShot share one callback, so LaserAgePercent is recomputed whenever
    /// either of them changes.
    /// </summary>
    public static readonly DependencyProperty MaxLaserShotProperty =
        DependencyProperty.Register("MaxLaserShot", typeof(int), typeof(QSmartLidarControlPanel),
        new UIPropertyMetadata(0, OnLaserShotPropertyChanged));
    public int LaserShot
    {
      get { return (int)GetValue(LaserShotProperty); }
      set { SetValue(LaserShotProperty, value); }
    }
    public static readonly DependencyProperty LaserShotProperty =
        DependencyProperty.Register("LaserShot", typeof(int), typeof(QSmartLidarControlPanel),
        new UIPropertyMetadata(0,OnLaserShotPropertyChanged));
    public int LaserAgePercent
    {
      get { return (int)GetValue(LaserAgePercentProperty); }
      set { SetValue(LaserAgePercentProperty, value); }
    }
    public static readonly DependencyProperty LaserAgePercentProperty =
        DependencyProperty.Register("LaserAgePercent", typeof(int), typeof(QSmartLidarControlPanel),
            new UIPropertyMetadata(0));

    private static void OnLaserShotPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
      ((QSmartLidarControlPanel)sender).OnLaserShotChanged();
    }
    /// <summary>
    /// Derives the remaining-life percentage as the unused share of MaxLaserShot, truncated toward
    /// zero by the int cast. Example: MaxLaserShot 1000 and LaserShot 250 give (750 × 100) / 1000 =
    /// 75; with 999 shots the result is 0.1, which truncates to 0.
    /// </summary>
    private void OnLaserShotChanged() {
      // A zero maximum would divide by zero, so the percentage is set to 0 instead; with the
      // default values this branch is taken.
      if (MaxLaserShot == 0) {
        LaserAgePercent = 0;
        return;
      }
      LaserAgePercent = (int)((MaxLaserShot - LaserShot) * 100f / MaxLaserShot);
    }
    public float Energy266
    {
      get { return (float)GetValue(Energy266Property); }
      set { SetValue(Energy266Property, value); }
    }
    public static readonly DependencyProperty Energy266Property =
        DependencyProperty.Register("Energy266", typeof(float), typeof(QSmartLidarControlPanel),
        new PropertyMetadata((float)0));
    public float Energy289
    {
      get { return (float)GetValue(Energy289Property); }
      set { SetValue(Energy289Property, value); }
    }
    public static readonly DependencyProperty Energy289Property =
        DependencyProperty.Register("Energy289", typeof(float), typeof(QSmartLidarControlPanel),
        new PropertyMetadata((float)0));
    public float Energy316
    {
      get { return (float)GetValue(Energy316Property); }
      set { SetValue(Energy316Property, value); }
    }
    public static readonly DependencyProperty Energy316Property =
        DependencyProperty.Register("Energy316", typeof(float), typeof(QSmartLidarControlPanel),
        new PropertyMetadata((float)0));
    public float LaserFreq
    {
      get { return (float)GetValue(LaserFreqProperty); }
      set { SetValue(LaserFreqProperty, value); }
    }
    public static readonly DependencyProperty LaserFreqProperty =
        DependencyProperty.Register("LaserFreq", typeof(float), typeof(QSmartLidarControlPanel),
        new PropertyMetadata((float)0));
    public float TempCrystal
    {
      get { return (float)GetValue(TempCrystalProperty); }
      set { SetValue(TempCrystalProperty, value); }
    }
    public static readonly DependencyProperty TempCrystalProperty =
        DependencyProperty.Register("TempCrystal", typeof(float), typeof(QSmartLidarControlPanel),
        new PropertyMetadata((float)0));
    public float TempWater
    {
      get { return (float)GetValue(TempWaterProperty); }
      set { SetValue(TempWaterProperty, value); }
    }
    public static readonly DependencyProperty TempWaterProperty =
        DependencyProperty.Register("TempWater", typeof(float), typeof(QSmartLidarControlPanel),
        new PropertyMetadata((float)0));
    #endregion

    #region Fields

    /// <summary>
    /// Template parts found by name in OnApplyTemplate; each one stays null until a template is
    /// applied.
    /// </summary>
    private Button _btnAcq;
    private Button _btnAPM;
    private ComboBox _cbxTotalTime;
    private ComboBox _cbxTime;
    private ComboBox _cbxFreq;
    private ComboBox _cbxResolution;
    private Grid _gridResolution;
    private Grid _gridFrequency;
    private Grid _gridAcquisitionTime;
    private Grid _gridAcquisitionTotalTime;
    /// <summary>
    /// Set to true once the parts have been looked up; UpdateViewByDetectMode and
    /// UpdateInputsStates return early while it is false.
    /// </summary>
    bool _isTemplated = false;
    #endregion

    #region EventHandlers

    public event EventHandler RequestStartAcq;

    public event EventHandler RequestStopAcq;

    public event EventHandler RequestStartAPM;

    #region CtrlClickEvents
    private void _btnAPM_Click(object sender, RoutedEventArgs e) {
      if (RequestStartAPM != null)
        RequestStartAPM(this, new EventArgs());
    }
    /// <summary>
    /// One button both starts and stops acquisition. From Idle or Acquired it asks to start, and
    /// from any other status it asks to stop. Clicks are ignored while not connected, and nothing
    /// is raised when no handler is attached.
    /// </summary>
    private void _btnAcq_Click(object sender, RoutedEventArgs e) {
      if (ConnectionState != OzLidarRemoter.App.ConnectionState.Connected)
        return;
      if (AcquisitionStatu == ItemStatu.Idle || AcquisitionStatu == ItemStatu.Acquired) {
        if (RequestStartAcq != null)
          RequestStartAcq(this, new EventArgs());
      }
      else {
        if (RequestStopAcq != null)
          RequestStopAcq(this, new EventArgs());
      }
    }
    #endregion
    #endregion

    #region PrivateMethods

    /// <summary>
    /// Enables the APM button only when LaserAPMState is 0 and LaserState is 7, and disables it
    /// otherwise. Before the template is applied the button is null and the call does nothing.
    /// </summary>
    private void UpdateAPMBtn() {
      if (_btnAPM != null) {
        if (LaserAPMState == 0 && LaserState == 7)
          _btnAPM.IsEnabled = true;
        else
          _btnAPM.IsEnabled = false;
      }
    }
    /// <summary>
    /// Any ConnectionState other than Connected, including Connecting, maps to the NotConnected
    /// visual state.
    /// </summary>
    private void UpdateConnectionVisual() {
      switch (ConnectionState) {
        case OzLidarRemoter.App.ConnectionState.Connected:
          VisualStateManager.GoToState(this, "Connected", true);
          break;
        default:
          VisualStateManager.GoToState(this, "NotConnected", true);
          break;
      }
    }
    /// <summary>
    /// The four selectors are enabled only when connected and the status is Idle or Acquired. The
    /// acquisition button stays enabled whenever connected, so it can also stop.
    /// </summary>
    private void UpdateInputsStates() {
      // Before the template is applied the button and combo box fields are null, so the method
      // returns; OnApplyTemplate calls it again afterwards.
      if (!_isTemplated)
        return;
      if(ConnectionState==OzLidarRemoter.App.ConnectionState.Connected
        && (AcquisitionStatu==ItemStatu.Idle || AcquisitionStatu==ItemStatu.Acquired)) {
        _btnAcq.IsEnabled = true;
        _cbxTotalTime.IsEnabled = true;
        _cbxTime.IsEnabled = true;
        _cbxFreq.IsEnabled = true;
        _cbxResolution.IsEnabled = true;
      }
      else {
        _btnAcq.IsEnabled = ConnectionState == OzLidarRemoter.App.ConnectionState.Connected;
        _cbxTotalTime.IsEnabled = false;
        _cbxTime.IsEnabled = false;
        _cbxFreq.IsEnabled = false;
        _cbxResolution.IsEnabled = false;
      }
    }
    #endregion
  
    /// <summary>
    /// Looks up every named part, hooks the two button click handlers, then sets _isTemplated
    /// before running the four update methods. This order matters: two of those methods return
    /// early while the flag is false. Running them here also applies any property values that were
    /// set before the template existed.
    /// </summary>
    public override void OnApplyTemplate() {
			_btnAcq = Template.FindName("btnCtrl", this) as Button;
      _btnAPM = Template.FindName("btnAPM", this) as Button;
			_cbxTotalTime = Template.FindName("cbxSelectTotalTime", this) as ComboBox;
			_cbxTime = Template.FindName("cbxSelectTime", this) as ComboBox;
			_cbxFreq = Template.FindName("cbxSelectFrequency", this) as ComboBox;
      _cbxResolution = Template.FindName("cbxSelectResolution", this) as ComboBox;
      _gridResolution = Template.FindName("gridResolution", this) as Grid;
      _gridFrequency = Template.FindName("gridFrequency", this) as Grid;
      _gridAcquisitionTime = Template.FindName("gridAcquisitionTime", this) as Grid;
      _gridAcquisitionTotalTime = Template.FindName("gridAcquisitionTotalTime", this) as Grid;

      // These handlers are the only route by which the buttons raise this control's request
      // events.
      _btnAcq.Click += new RoutedEventHandler(_btnAcq_Click);
      _btnAPM.Click += new RoutedEventHandler(_btnAPM_Click);

			_isTemplated = true;
      UpdateViewByDetectMode();
			UpdateConnectionVisual();
			UpdateInputsStates();
      UpdateAPMBtn();
		}
  }
}
