/*
 * Runs the main window of a remote lidar client. It ties saved settings, the shared
 * OzLidar.Instance device object and its DataLoader to the control panels, a data view and a tiled
 * map. The constructor reads settings, subscribes to device and loader events, and builds a
 * RunningParamDataView whose properties are bound to the instance's data collections and to option
 * controls. Control-panel events are hooked later, once, in OnWindowLoaded. Connecting over LAN or
 * WAN points the instance's EndPoint at the matching remoter and activates it, and disables the
 * other tab until disconnect. Loader progress reaches a message panel through the Dispatcher, and
 * each finished download with new items reloads computed data for the last TimeSpan hours.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using LidarWare.Controls.WPF;

using System.Windows.Media;
using System.ServiceModel;
using System.Windows.Threading;
using System.Threading;
using AVORS.OzData;
using AVORS.OzVisual;
using OzMX;

using LidarWare.Tools;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client;
using AVORS.OzDataLoader;
using AVORS.MatrixAuth.Data;

namespace OzLidarRemoter.App
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Registered as dependency properties so they can take part in WPF binding. Each metadata
        /// object supplies the value read before anything is set, here 1.
        /// </summary>
        public static readonly DependencyProperty AcquisitionTotalTimeProperty =
                DependencyProperty.Register("AcquisitionTotalTime", typeof(Int32), typeof(MainWindow), new FrameworkPropertyMetadata(1));

        public static readonly DependencyProperty AcquisitionTimeProperty =
            DependencyProperty.Register("AcquisitionTime", typeof(Int32), typeof(MainWindow), new FrameworkPropertyMetadata(1));

        /// <summary>
        /// The default is the Single literal 15.0f because WPF checks the default against the
        /// registered type; a double literal here would make registration throw.
        /// </summary>
        public static readonly DependencyProperty ResolutionProperty =
            DependencyProperty.Register("Resolution", typeof(Single), typeof(MainWindow), new FrameworkPropertyMetadata(15.0f));

        public static readonly DependencyProperty SelectedFrequencyProperty =
            DependencyProperty.Register("SelectedFrequency", typeof(Int32), typeof(MainWindow), new FrameworkPropertyMetadata(10));

        public static readonly DependencyProperty UseVoltageForEnergyProperty =
            DependencyProperty.Register("UseVoltageForEnergy", typeof(Boolean), typeof(MainWindow), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Starts true, so BtnChange_Click pre-fills the dialog with device default parameters
        /// until the dialog is accepted with custom ones.
        /// </summary>
        public static readonly DependencyProperty UseDefaultAlgorithmParamProperty =
            DependencyProperty.Register("UseDefaultAlgorithmParam", typeof(Boolean), typeof(MainWindow), new UIPropertyMetadata(true));

        /// <summary>
        /// Starts true, but MapSource_SelectionChanged overwrites it from the selected source
        /// during construction. GPSLocateButton_Click reads it to decide whether the device
        /// location goes through GPSToMars.
        /// </summary>
        public static readonly DependencyProperty UseMarsProjectionProperty =
            DependencyProperty.Register("UseMarsProjection", typeof(Boolean), typeof(MainWindow), new PropertyMetadata(true));

        /// <summary>
        /// Guards OnWindowLoaded, because Loaded can fire more than once for a window; subscribing
        /// again would run each panel handler twice per request.
        /// </summary>
        private bool _inited = false;
        /// <summary>
        /// Both remoters are created up front. A connect handler hands exactly one of them to
        /// OzLidar.Instance.EndPoint, depending on which tab requested the connection.
        /// </summary>
        private LANRemoter _lanRemoter = new LANRemoter();
        private WANRemoter _wanRemoter = new WANRemoter();
        /// <summary>
        /// Created in the constructor. Later handlers read its SelectedAlgrithms and range values,
        /// so it must exist before any loader event or button click arrives.
        /// </summary>
        private IDataView _dataView;
        /// <summary>
        /// Null until the parameter dialog is accepted with custom parameters. After that it
        /// pre-fills the dialog's CPFFileName on the next open.
        /// </summary>
        private string _customParamFile;

        [Category("Operation")]
        public Int32 AcquisitionTotalTime
        {
            get { return (Int32)GetValue(AcquisitionTotalTimeProperty); }
            set { SetValue(AcquisitionTotalTimeProperty, value); }
        }
        [Category("Operation")]
        public Int32 AcquisitionTime
        {
            get { return (Int32)GetValue(AcquisitionTimeProperty); }
            set { SetValue(AcquisitionTimeProperty, value); }
        }
        [Category("Operation")]
        public Single Resolution
        {
            get { return (Single)GetValue(ResolutionProperty); }
            set { SetValue(ResolutionProperty, value); }
        }

        public Int32 SelectedFrequency
        {
            get { return (Int32)GetValue(SelectedFrequencyProperty); }
            set { SetValue(SelectedFrequencyProperty, value); }
        }

        public Boolean UseVoltageForEnergy
        {
            get { return (Boolean)GetValue(UseVoltageForEnergyProperty); }
            set { SetValue(UseVoltageForEnergyProperty, value); }
        }

        public Boolean UseDefaultAlgorithmParam
        {
            get { return (Boolean)GetValue(UseDefaultAlgorithmParamProperty); }
            set { SetValue(UseDefaultAlgorithmParamProperty, value); }
        }

        #region Map Data
        private MapStyle[] _avaliableMapStyles =
        { 
            MapStyle.MarsClassic, 
            MapStyle.MarsTopography,
            MapStyle.Road
        };
        //公开对外数据集合属性
        [Category("Map")]
        public MapStyle[] MapStyles
        {
            get { return _avaliableMapStyles; }
        }
        /// <summary>
        /// MapSource_SelectionChanged has a case for each of these three sources and sets the
        /// projection flag for each.
        /// </summary>
        private MapSource[] _avaliableMapSources =
        {
            MapSource.AVOGlobe,        
            MapSource.Osm,
            MapSource.AmapChina
        };
        [Category("Map")]
        public MapSource[] MapSources
        {
            get { return _avaliableMapSources; }
        }
        

        /// <summary>
        /// First swaps the tile source on the layer keyed "mapLayer", then sets the projection flag
        /// to match: AVOGlobe turns it on, Osm and AmapChina turn it off. A value outside the
        /// switch leaves the flag as it was. The constructor calls this with null arguments, which
        /// is safe because neither argument is read.
        /// </summary>
        private void MapSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((MapTileLayer)map.Layers["mapLayer"]).MapSource = (MapSource)_mapSource.SelectedItem;

            switch ((MapSource)_mapSource.SelectedValue)
            {
                case MapSource.AmapChina:
                case MapSource.Osm:
                    UseMarsProjection = false;
                    break;
                case MapSource.AVOGlobe:
                    UseMarsProjection = true;
                    break;
            }
        }

        private void MapStyle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The style is applied only when the "mapLayer" entry really is a MapTileLayer;
            // otherwise the selection change is ignored.
            if (map.Layers["mapLayer"] is MapTileLayer)
                ((MapTileLayer)map.Layers["mapLayer"]).MapStyle = (MapStyle)_mapStyle.SelectedValue;
        }

        public Boolean UseMarsProjection
        {
            get { return (Boolean)GetValue(UseMarsProjectionProperty); }
            set { SetValue(UseMarsProjectionProperty, value); }
        }

        #endregion

        public MainWindow()
        {
            // Runs before InitializeComponent, so it completes before the XAML map and its layers
            // are built.
            TileRequest.CheckTileLocalPath();
            InitializeComponent();

            Title = OzLidarRemoter.App.Properties.Settings.Default.WindowTitle;
            
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            tbxVersion.Text = String.Format("V{0}.{1}.{2}", version.Major, version.Minor, version.Build);
            tbxProductName.Text = OzLidarRemoter.App.Properties.Settings.Default.ApplicationName;
            // The saved Duration is a string that MainWindow_Closing and RemoterWindow_Closed
            // write back with ToString(). Non-numeric text here throws FormatException during
            // construction.
            AcquisitionTime = Convert.ToInt32(OzLidarRemoter.App.Properties.Settings.Default.Duration);
            

            _terminalPanelLAN.HostURL = OzLidarRemoter.App.Properties.Settings.Default.DevURL;

            // The same saved OZName feeds both DevName and CloudDevName, so the LAN and cloud
            // paths start with one device name.
            OzLidar.Instance.Address = OzLidarRemoter.App.Properties.Settings.Default.TerminalAddress;
            OzLidar.Instance.DevName = OzLidarRemoter.App.Properties.Settings.Default.OZName;

            OzLidar.Instance.CloudDevName = OzLidarRemoter.App.Properties.Settings.Default.OZName;


            // This starting layout matches the QSmart/default branch of DisplayPanel. It stays
            // until a Connected state reports the actual laser type.
            _litronCtrlPanel.Visibility = Visibility.Hidden;
            _litronPeakPanel.Visibility = Visibility.Collapsed;
            _qSmartCtrlPanel.Visibility = Visibility.Visible;

            // Device and loader events are subscribed here, before any connection is possible, so
            // no early state change or download notice is missed.
            OzLidar.Instance.ConnectionStateChanged += OnConnectionStateChanged;

            _terminalPanelLAN.DoConnectOz += _terminalPanel_DoConnectDev;
            _terminalPanelLAN.DisconnectPMT += _terminalPanel_DoDisconnectDev;

            _terminalPanelCloud.DoConnectOZ += _terminalPanelCloud_DoConnectOZ;
            _terminalPanelCloud.DisconnectOZ += _terminalPanelCloud_DisconnectOZ;
            OzLidar.Instance.OZAcqSettingChanged += Instance_OZAcqSettingChanged;
            OzLidar.Instance.DataLoader.DownloadingDataBegin +=DataLoader_DownloadingDataBegin;
            OzLidar.Instance.DataLoader.DownloadingDataEnd += DataLoader_DownloadingDataEnd;
            OzLidar.Instance.DataLoader.RawDataLoaded+=DataLoader_RawDataLoaded;
            OzLidar.Instance.DataLoader.LidarStateLoaded+=DataLoader_LidarStateLoaded;
            

            // The data view starts on the Refraction algorithm, shares the instance's DataLoader,
            // and reloads computed data whenever its algorithm selection changes.
            _dataView = new RunningParamDataView();
            _dataView.Dignostic = OzLidarRemoter.App.Properties.Settings.Default.Dignostic;
            _dataView.SelectedAlgrithms = OzAlgrithms.Refraction;
            _dataView.DataLoader = OzLidar.Instance.DataLoader;
            _dataView.SelectedAlgrithmsChanged += _dataView_SelectedAlgrithmsChanged;
            // The raw and state collections bind one way from OzLidar.Instance. The option
            // controls below bind two way, so checkbox and combo changes reach the view and view
            // changes reach the controls.
            _dataView.SetBinding(IDataView.RawDatasProperty, new Binding("RawDatas") { Source = OzLidar.Instance });
            _dataView.SetBinding(IDataView.StateDatasProperty, new Binding("StateDatas") { Source = OzLidar.Instance });
            _dataView.SetBinding(IDataView.EnableRangeLimitProperty, new Binding("IsChecked") { Source = _cbxEnalbeRangeLimitation, Mode = BindingMode.TwoWay });
            _dataView.SetBinding(IDataView.SelectedAverageTypeProperty, new Binding("SelectedItem") { Source = _cbxTimeAverage, Mode = BindingMode.TwoWay });
            _dataView.SetBinding(IDataView.UseRangeAverageProperty, new Binding("IsChecked") { Source = _cbxUseRangeAverage, Mode = BindingMode.TwoWay });
            _dataView.SetBinding(IDataView.IsCorrectOzProperty, new Binding("IsChecked") { Source = _cbxIsCorrectOz, Mode = BindingMode.TwoWay });
            _dataView.SetBinding(IDataView.OzUnitProperty, new Binding("SelectedValue") { Source = _cbxOzUnit, Mode = BindingMode.TwoWay });
            // These text boxes are filled once from the view. Edits flow back only through the
            // LostFocus handlers, not through a binding.
            _txtLimitation.Text = _dataView.RangeLimitation.ToString();
            _txtRangeAverageInterval.Text = _dataView.RangeAverageInterval.ToString();
            // Sets the view's Grid placement before adding it to the docker; the second SetRow
            // leaves the row at 1 as well.
            Grid.SetColumn(_dataView, 0);
            Grid.SetRow(_dataView, 1);
            Grid.SetRowSpan(_dataView, 1);
            Grid.SetColumnSpan(_dataView, 1);
            _dataViewDocker.Children.Add(_dataView);
            Grid.SetRow(_dataView, 1);


            _mapStyle.SelectionChanged += MapStyle_SelectionChanged;
            _mapSource.SelectionChanged += MapSource_SelectionChanged;
            // SelectionChanged fires only on later changes, so this direct call applies the
            // initially selected source and its projection flag.
            MapSource_SelectionChanged(null, null);

            Loaded += OnWindowLoaded;
            Closing += MainWindow_Closing;
            Closed += RemoterWindow_Closed;
        }

        /// <summary>
        /// Resets both counters at the start of each download, so DownloadingDataEnd can tell
        /// whether anything new arrived in this round.
        /// </summary>
        void DataLoader_DownloadingDataBegin(object sender, EventArgs e)
        {
            newDataCount = 0;
            newStateCount = 0;
            // BeginInvoke queues the message update on the UI thread without making the loader
            // wait for it.
            Dispatcher.BeginInvoke(new Action( ()=>{            
            _messagePanel.Message = "正在加载 ... 0";
            }));
        }

        /// <summary>
        /// If neither counter moved, a "no new data" message is shown. Otherwise it shows raw
        /// count, state count and the last raw item's AcquiredAt, then requests computed data for
        /// the current algorithms.
        /// </summary>
        void DataLoader_DownloadingDataEnd(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (newDataCount == 0 && newStateCount == 0)
                    _messagePanel.Message = "没有新数据。";
                else
                {
                    // Last() throws on an empty sequence, so the summary is written only when the
                    // raw collection holds at least one item. For example, 12 raw and 3 state
                    // items give "12, 3, <time>".
                    if(OzLidar.Instance.RawDatas.Collection.Count>0)
                    _messagePanel.Message = String.Format("{0}, {1}, {2}",OzLidar.Instance.RawDatas.Collection.Count, OzLidar.Instance.StateDatas.Collection.Count, 
                        OzLidar.Instance.RawDatas.Collection.Last().AcquiredAt);
                    // The window ends now and reaches TimeSpan hours back. With TimeSpan 24, the
                    // range runs from this moment yesterday to now; the same range is built in
                    // every reload call.
                    OzLidar.Instance.DataLoader.LoadCaculatedDataAsync(_dataView.SelectedAlgrithms,
                        new DateTimeRange() { StartTime = DateTime.Now.AddHours(-OzLidar.Instance.TimeSpan), EndTime = DateTime.Now });
                }
            }));
        }

        /// <summary>
        /// Incremented by the loaded handlers and read inside the queued lambdas. A message
        /// therefore shows the count at the time the lambda runs, not at the time it was queued.
        /// </summary>
        private int newDataCount = 0;
        private int newStateCount = 0;
        /// <summary>
        /// Counts each raw item as it loads and shows a loading message with the running count.
        /// </summary>
        void DataLoader_RawDataLoaded(object sender, AVORS.OzDataLoader.RawDataLoadedEventArgs e)
        {
            newDataCount++;
            Dispatcher.BeginInvoke(new Action(() =>
            {
            _messagePanel.Message = String.Format("正在加载数据 ... {0}", newDataCount);
            }));
        }

        /// <summary>
        /// The same as the raw-data handler, but counts device-state records.
        /// </summary>
        void DataLoader_LidarStateLoaded(object sender, LidarStateLoadedEventArgs e)
        {
            newStateCount++;
            Dispatcher.BeginInvoke(new Action(() =>
            {
            _messagePanel.Message = String.Format("正在加载设备参数 ... {0}", newStateCount);
            }));
        }

        /// <summary>
        /// Reloads computed data with the newly chosen algorithms, taken from the event, over the
        /// usual TimeSpan-hour window.
        /// </summary>
        void _dataView_SelectedAlgrithmsChanged(object sender, AVORS.OzVisual.SelectedAlgrithmsChangedEventArgs e)
        {
            OzLidar.Instance.DataLoader.LoadCaculatedDataAsync(e.SelectedValue,
                        new DateTimeRange() { StartTime = DateTime.Now.AddHours(-OzLidar.Instance.TimeSpan), EndTime = DateTime.Now });
        }

        

        /// <summary>
        /// The endpoint must be set before IsActived turns on, so activation uses the LAN remoter.
        /// Disabling the WAN tab keeps a second endpoint from being connected until disconnect.
        /// </summary>
        void _terminalPanel_DoConnectDev(object sender, DoConnectOZEventArgs e)
        {
            OzLidar.Instance.EndPoint = _lanRemoter;
            // Stores the instance's current Address so the next start reads it back in the
            // constructor.
            OzLidarRemoter.App.Properties.Settings.Default.TerminalAddress = OzLidar.Instance.Address;
            OzLidarRemoter.App.Properties.Settings.Default.Save();
            
            OzLidar.Instance.IsActived = true;
            tabItemWANEndpoint.IsEnabled = false;
        }

        /// <summary>
        /// Deactivates the device and re-enables the WAN tab, undoing _terminalPanel_DoConnectDev.
        /// </summary>
        void _terminalPanel_DoDisconnectDev(object sender, EventArgs e)
        {
            OzLidar.Instance.IsActived = false;
            tabItemWANEndpoint.IsEnabled = true;
        }

        /// <summary>
        /// The WAN remoter becomes the endpoint first. If Login fails, a login dialog gets the
        /// remoter's proxy; cancelling it returns with the endpoint already switched but the device
        /// not activated and the LAN tab still enabled.
        /// </summary>
        void _terminalPanelCloud_DoConnectOZ(object sender, RequestAccessOZEventArgs e)
        {
            OzLidar.Instance.EndPoint = _wanRemoter;

            if (_wanRemoter.Login() != Errors.Success)
            {
                OzMX.LoginSetupDlg loginDlg = new LoginSetupDlg();
                loginDlg.Owner = this;
                loginDlg.MXClient = _wanRemoter.Proxy;
                if (loginDlg.ShowDialog() != true)
                    return;
            }

            // Saves the instance's DevName under OZName, which the constructor reads back into
            // both DevName and CloudDevName.
            OzLidarRemoter.App.Properties.Settings.Default.OZName = OzLidar.Instance.DevName;
            OzLidarRemoter.App.Properties.Settings.Default.Save();

            OzLidar.Instance.IsActived = true;
            tabItemLANEndpoint.IsEnabled = false;
        }

        void _terminalPanelCloud_DisconnectOZ(object sender, EventArgs e)
        {
            OzLidar.Instance.IsActived = false;
            tabItemLANEndpoint.IsEnabled = true;
        }

        /// <summary>
        /// Only Connected is acted on. Invoke is synchronous, so the raising thread waits until the
        /// UI thread has switched the panels for the reported laser type.
        /// </summary>
        private void OnConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            switch (e.NewState)
            {
                case ConnectionState.Connecting:
                    break;
                case ConnectionState.Connected:
                    Dispatcher.Invoke(new Action(() =>
                    {
                        DisplayPanel(OzLidar.Instance.Type);
                    }));
                    break;
                case ConnectionState.Disconnecting:
                    break;
                case ConnectionState.Disconnected:
                default:
                    break;
            }
        }

       
        

        /// <summary>
        /// Repeats the deactivation and duration save of MainWindow_Closing, so both window events
        /// leave the same saved Duration.
        /// </summary>
        private void RemoterWindow_Closed(object sender, EventArgs e)
        {
            OzLidar.Instance.IsActived = false;

            OzLidarRemoter.App.Properties.Settings.Default.Duration = AcquisitionTime.ToString();
            OzLidarRemoter.App.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Clears IsActived and saves AcquisitionTime as the Duration string before calling
        /// Deactive on the shared instance.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            OzLidar.Instance.IsActived = false;

            OzLidarRemoter.App.Properties.Settings.Default.Duration = AcquisitionTime.ToString();
            OzLidarRemoter.App.Properties.Settings.Default.Save();
            OzLidar.Instance.Deactive();
        }

        private void OnConnectingStateChanged()
        {
        }

        /// <summary>
        /// LitronTriHigh shows both Litron panels and hides the QSmart panel. QSmartTriHigh and any
        /// other type do the reverse. Hidden keeps a panel's layout space; Collapsed gives it up.
        /// </summary>
        private void DisplayPanel(AVORS.OzData.LaserType type)
        {
            switch(type)
            {
                case AVORS.OzData.LaserType.LitronTriHigh:
                    _litronCtrlPanel.Visibility = Visibility.Visible;
                    _litronPeakPanel.Visibility = Visibility.Visible;
                    _qSmartCtrlPanel.Visibility = Visibility.Hidden;
                    break;
                case AVORS.OzData.LaserType.QSmartTriHigh:
                default:
                    _litronCtrlPanel.Visibility = Visibility.Hidden;
                    _litronPeakPanel.Visibility = Visibility.Collapsed;
                    _qSmartCtrlPanel.Visibility = Visibility.Visible;
                    break;
            }
        }

       

        /// <summary>
        /// Exceptions from stopping are written to Trace only, so the user sees no message.
        /// </summary>
        void _ctrlPanel_RequestStopAcq(object sender, EventArgs e)
        {
            try
            {
                OzLidar.Instance.StopAcquisition();
            }
            catch (Exception error)
            {
                Trace.WriteLine(error);
            }
        }
        
        /// <summary>
        /// Copies mode, acquisition time, total time and resolution from the panel of the connected
        /// laser type into AcquisitionSetting. For any other type the previous setting is sent
        /// unchanged. Start failures are traced only.
        /// </summary>
        void _ctrlPanel_RequestStartAcq(object sender, EventArgs e)
        {
            switch (OzLidar.Instance.Type)
            {
                case AVORS.OzData.LaserType.LitronTriHigh:
                    OzLidar.Instance.AcquisitionSetting.DetectMode = _litronCtrlPanel.Mode;

                    OzLidar.Instance.AcquisitionSetting.AcqTime = _litronCtrlPanel.AcquisitionTime;
                    OzLidar.Instance.AcquisitionSetting.TotalAcqTime = _litronCtrlPanel.AcquisitionTotalTime;

                    OzLidar.Instance.AcquisitionSetting.Resolution = _litronCtrlPanel.Resolution;
                    break;
                case AVORS.OzData.LaserType.QSmartTriHigh:
                    OzLidar.Instance.AcquisitionSetting.DetectMode = _qSmartCtrlPanel.Mode;

                    OzLidar.Instance.AcquisitionSetting.AcqTime = _qSmartCtrlPanel.AcquisitionTime;
                    OzLidar.Instance.AcquisitionSetting.TotalAcqTime = _qSmartCtrlPanel.AcquisitionTotalTime;

                    OzLidar.Instance.AcquisitionSetting.Resolution = _qSmartCtrlPanel.Resolution;
                    break;
            }
            
            try
            {
                OzLidar.Instance.StartAcquisition();
            }
            catch (Exception error)
            {
                Trace.WriteLine(error);
            }
        }

        /// <summary>
        /// Marks the panel busy and does the blocking work on a new thread so the UI stays
        /// responsive. The panel is cleared through BeginInvoke because the worker cannot touch
        /// controls directly.
        /// </summary>
        private void _tuningCrystalPanel_RequestRepeak(object sender, EventArgs e)
        {
            _tuningCrystalPanel.IsOprating = true;
            Thread runner = new Thread(new ThreadStart(() =>{
                OzLidar.Instance.AbortTuningCrystal();
                // First waits, polling every 500 ms, until the device is neither auto-peaking nor
                // tracking after the abort. Then it starts tuning and waits until either flag
                // turns on, for as long as the flags require.
                while (OzLidar.Instance.IsAutoPeaking | OzLidar.Instance.IsTracking)
                    Thread.Sleep(500);

                OzLidar.Instance.StartTuningCrystal();
                while (!OzLidar.Instance.IsAutoPeaking && !OzLidar.Instance.IsTracking)
                    Thread.Sleep(500);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _tuningCrystalPanel.IsOprating = false;
                }));
            }));
            runner.Start();
        }

        /// <summary>
        /// Only the QSmart panel is subscribed to this request in OnWindowLoaded.
        /// </summary>
        void _ctrlPanel_RequestStartAPM(object sender, EventArgs e)
        {
            OzLidar.Instance.DoAPM();
        }

        /// <summary>
        /// Pushes a device-side setting change into the panel of the current laser type. Other
        /// types leave both panels unchanged; the update is queued onto the UI thread.
        /// </summary>
        void Instance_OZAcqSettingChanged(object sender, OZAcqSettingChangedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (OzLidar.Instance.Type)
                {
                    case AVORS.OzData.LaserType.LitronTriHigh:
                        _litronCtrlPanel.AcquisitionTime = e.NewSetting.AcqTime;
                        _litronCtrlPanel.AcquisitionTotalTime = e.NewSetting.TotalAcqTime;
                        _litronCtrlPanel.Resolution = e.NewSetting.Resolution;
                        break;
                    case AVORS.OzData.LaserType.QSmartTriHigh:
                        _qSmartCtrlPanel.AcquisitionTime = e.NewSetting.AcqTime;
                        _qSmartCtrlPanel.AcquisitionTotalTime = e.NewSetting.TotalAcqTime;
                        _qSmartCtrlPanel.Resolution = e.NewSetting.Resolution;
                        break;
                }
            }));
        }

        /// <summary>
        /// Text that does not parse as a Single is ignored, and the view keeps its previous
        /// interval while the box still shows the rejected text.
        /// </summary>
        private void _txtRangeAverageInterval_LostFocus(object sender, RoutedEventArgs e)
        {
            Single result;
            if (Single.TryParse(_txtRangeAverageInterval.Text, out result))
            {
                _dataView.RangeAverageInterval = result;
            }
        }

        /// <summary>
        /// The same parse rule as the interval box, applied to the range limit.
        /// </summary>
        private void _txtLimitation_LostFocus(object sender, RoutedEventArgs e)
        {
            Single result;
            if (Single.TryParse(_txtLimitation.Text, out result))
            {
                _dataView.RangeLimitation = result;
            }
        }

        /// <summary>
        /// Panel events are hooked here, once, after the XAML panels are loaded. The map starts at
        /// zoom level 5.0.
        /// </summary>
        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            if (_inited) return;
            _inited = true;

            _litronCtrlPanel.RequestStartAcq += _ctrlPanel_RequestStartAcq;
            _litronCtrlPanel.RequestStopAcq += _ctrlPanel_RequestStopAcq;
            _tuningCrystalPanel.RequestRepeak += _tuningCrystalPanel_RequestRepeak;

            _qSmartCtrlPanel.RequestStartAcq += _ctrlPanel_RequestStartAcq;
            _qSmartCtrlPanel.RequestStopAcq += _ctrlPanel_RequestStopAcq;
            _qSmartCtrlPanel.RequestStartAPM += _ctrlPanel_RequestStartAPM;

            map.Zoom(5.0);
        }
       
        private void BtnChange_Click(object sender, RoutedEventArgs e)
        {
            
            // The dialog is filled from the saved sync option, the current default flag, a copy of
            // the device parameters and the last custom file.
            var paramUI = new SetComputeParamDlg();
            paramUI.EnableSyncParams = OzLidarRemoter.App.Properties.Settings.Default.EnableSyncParams;
            paramUI.UseDefaultParam = UseDefaultAlgorithmParam;
            // Passes a deep clone, so edits in the dialog cannot change the instance's
            // ComputeParam unless it is reassigned below.
            if (OzLidar.Instance.ComputeParam != null)
                paramUI.DefaultComputeParam = OzLidar.Instance.ComputeParam.DeepClone();
            paramUI.CPFFileName = _customParamFile;
            paramUI.Owner = this;
            
            if (paramUI.ShowDialog() == true)
            {
                UseDefaultAlgorithmParam = paramUI.UseDefaultParam;

                if (UseDefaultAlgorithmParam)
                {
                    //1.  set to device default parameters
                    OzLidar.Instance.DataLoader.ComputeParam = OzLidar.Instance.ComputeParam;
                }
                else
                {
                    // The file name is kept even if loading fails, so the dialog offers it again
                    // next time.
                    _customParamFile = paramUI.CPFFileName;
                    try
                    {
                        //2.set to custom parameters
                        OzComputeParam newParam = Serializer.FromXMLFile<OzComputeParam>(_customParamFile);
                        
                        OzLidar.Instance.DataLoader.ComputeParam = newParam;

                        //3. sync to Device if required.
                        if (paramUI.SyncParams)
                        {
                            // sync to device
                            bool result = false;
                            try
                            {
                                result = OzLidar.Instance.UploadAlgrithmParams(newParam);
                                
                            }
                            catch { result = false; }
                            // The failure message appears whether the upload returned false or
                            // threw, since the catch turns an exception into false.
                            if(!result)MessageBox.Show("同步反演参数失败，当前雷达服务版本不支持此项功能。");
                            // This assignment runs whatever the upload result, so the instance's
                            // parameters become the file's parameters even when the device did not
                            // take them.
                            OzLidar.Instance.ComputeParam = newParam;
                        }
                    }
                    catch
                    {
                        // On a bad or unreadable file, the loader falls back to the device's own
                        // parameters and the file path is shown.
                        MessageBox.Show(String.Format("加载反演参数文件失败，使用设备默认的反演参数，请检查文件\n{0}", _customParamFile));
                        OzLidar.Instance.DataLoader.ComputeParam = OzLidar.Instance.ComputeParam;
                    }
                }
                // Every accepted dialog, default or custom, ends with a recompute over the usual
                // TimeSpan-hour window, so the view reflects the chosen parameters.
                OzLidar.Instance.DataLoader.LoadCaculatedDataAsync(_dataView.SelectedAlgrithms, 
                    new DateTimeRange(){StartTime =  DateTime.Now.AddHours(-OzLidar.Instance.TimeSpan),EndTime = DateTime.Now});
            }
        }

        /// <summary>
        /// Does nothing when the device has no Location. Otherwise it builds a geographic point
        /// with longitude as x and latitude as y, optionally passed through GPSToMars, then
        /// projects it to Web Mercator before panning, since PanTo receives the projected point.
        /// </summary>
        private void GPSLocateButton_Click(object sender, RoutedEventArgs e)
        {
            if (OzLidar.Instance.Location != null)
            {
                ESRI.ArcGIS.Client.Projection.WebMercator webMercator = new ESRI.ArcGIS.Client.Projection.WebMercator();
                ESRI.ArcGIS.Client.Geometry.MapPoint center = null;
                ESRI.ArcGIS.Client.Geometry.MapPoint projectCenter = null;

                if (UseMarsProjection)
                {
                    GeoLocation marsLocation = GPSToMars.ToMars(OzLidar.Instance.Location);
                    center = new ESRI.ArcGIS.Client.Geometry.MapPoint(marsLocation.Longitude, marsLocation.Latitude);
                }
                else
                {
                    center = new ESRI.ArcGIS.Client.Geometry.MapPoint(OzLidar.Instance.Location.Longitude, OzLidar.Instance.Location.Latitude);
                }

                projectCenter = webMercator.FromGeographic(center) as ESRI.ArcGIS.Client.Geometry.MapPoint;
                map.PanTo(projectCenter);
            }
        }
    }

}
