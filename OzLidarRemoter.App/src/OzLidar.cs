/*
 * Keeps one lazily created object that mirrors a remote lidar's device, laser, sensor and
 * acquisition readings as change-notifying properties. It also pulls raw and state records from an
 * IRemoterEndPoint into two observable data sources and a DataLoader on a timer. ConnectionState
 * drives that polling: Connected arms a one-shot timer at once, while Disconnected and
 * ConnectionLost stop it and mark acquisition unavailable. Each timer pass drops records older
 * than TimeSpan hours, asks the endpoint only for records newer than the latest one kept, and then
 * re-arms itself. The endpoint is attached through EndPoint, which makes this object its Consumer,
 * and activation, acquisition and tuning calls are forwarded to it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Threading;
using AVORS.OzData;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using AVORS.OzDCUData;
using AVORS.OzDataLoader;
using LidarWare.Tools;
using System.ComponentModel;

namespace OzLidarRemoter.App
{
    /// <summary>
    /// Most property setters follow one pattern: compare with the stored value, store the new
    /// value, then raise PropertyChanged with the property's name, so writing the value already
    /// held raises nothing. A few setters also raise a typed event with old and new values or push
    /// the value on to the DataLoader or the endpoint.
    /// </summary>
    public class OzLidar : INotifyPropertyChanged
    {
        private string _address;
        private string _cloudDevName;

        /// <summary>
        /// Remote side that answers data queries and receives commands. Assign it through EndPoint,
        /// not directly, so that the Consumer link on the endpoint is set and cleared in step with
        /// this field.
        /// </summary>
        private IRemoterEndPoint _endPoint;
        /// <summary>
        /// Created in Init. Every record the timer queries is also handed to it, its data is
        /// trimmed to the same time window as the collections, and it is cleared and retargeted
        /// whenever DevID changes.
        /// </summary>
        private DataLoader _dataLoader = null;
        /// <summary>
        /// Kept in oldest-first order by AcquiredAt. The timer pass depends on this order, because
        /// it trims from index 0 and resumes querying from the last item's time.
        /// </summary>
        private ObservableDataSource<OzRawData> _rawDatas = new ObservableDataSource<OzRawData>();
        private ObservableDataSource<LidarStateData> _stateDatas = new ObservableDataSource<LidarStateData>();
        /// <summary>
        /// Length of history kept, in hours, because the timer pass subtracts it with AddHours. For
        /// example, 1.5 keeps the last 90 minutes of raw and state records.
        /// </summary>
        private double _timeSpan = Properties.Settings.Default.TimeSpan;
        /// <summary>
        /// One-shot timer whose callback is OnQueryRTDataTimer. It has no due time until
        /// StartRTDataTimer sets one.
        /// </summary>
        private Timer _tmrForRTData = null;

        private Guid _devID;
        private string _devName;
        private string _firmwareVersion;
        private ulong _maxShotCount;
        private ulong _laserShotCount;
        private float[] _avaliableResolution;
        private float[] _avaliableFreq;
        private float _storageTotal;

        /// <summary>
        /// Starts as Disconnected, so assigning Disconnected first changes nothing and raises no
        /// event.
        /// </summary>
        private ConnectionState _connState = ConnectionState.Disconnected;
        private CloudConnectingStates _cloudConnectingState = CloudConnectingStates.Idle;
        private bool _isActived = false;
        private ManualResetEvent _sigStop = new ManualResetEvent(false);

        private int _acqProgress = 0;

        /// <summary>
        /// Float readings start as NaN, the same value ResetAllStates puts back. In C#, NaN != NaN
        /// is true, so writing NaN over NaN still passes the setter's check and raises
        /// PropertyChanged again.
        /// </summary>
        private float _devConsumption = float.NaN;
        private float _laserFreq = float.NaN;
        private float _energy266 = float.NaN;
        private float _energy289 = float.NaN;
        private float _energy316 = float.NaN;

        private float _tempWater = float.NaN;

        private float _tempCrystal = float.NaN;

        private bool _isSystemOn = false;
        private bool _isPumpOn = false;
        private bool _isLaserOn = false;
        private bool _isShutterOpen = false;
        private bool _isWaterFlow = false;
        private bool _isKeyOn = false;
        private bool _isAutoPeaking = false;
        private bool _isTracking = false;
        /// <summary>
        /// Integer states start at -1, and ResetAllStates does not change them.
        /// </summary>
        private int _laserState = -1;
        private int _apmState = -1;
        private bool _intWaterFlow = false;
        private bool _intWaterTemp = false;
        private bool _intShutter = false;
        private bool _intWaterLevel = false;
        private float _gasPressure = float.NaN;
        private float _devTemperature = float.NaN;
        private float _devHumidity = float.NaN;
        private float _crystalTemperature = float.NaN;


        /// <summary>
        /// OnConnectingStateChanged and ResetAllStates both return acquisition to this starting
        /// value.
        /// </summary>
        private ItemStatu _acqState = ItemStatu.Unavaliable;
        private int _acqError = 0;

        /// <summary>
        /// Both objects exist from construction, so StartAcquisition and the re-arm check in the
        /// timer pass have a value before anything is assigned.
        /// </summary>
        private OZAcqSetting _acqSetting = new OZAcqSetting();
        private OzComputeParam _computeParam = new OzComputeParam();

        private LaserType _type = LaserType.OzDAWNWindRaider;
        private float _coolertemperature = float.NaN;

        private float _temperature = float.NaN;
        private float _humidity = float.NaN;
        private float _baro = float.NaN;
        private float _windSpeed = float.NaN;
        private float _windDir = float.NaN;
        private GeoLocation _loc = null;
        private ItemStatu _laserStatu = ItemStatu.Unavaliable;
        private ItemStatu _gasSensorStatu = ItemStatu.Unavaliable;
        private ItemStatu _weatherSensorStatu = ItemStatu.Unavaliable;
        private ItemStatu _tHSensorStatu = ItemStatu.Unavaliable;
        private ItemStatu _aDCardStatu = ItemStatu.Unavaliable;

        private LidarStateData _lidarState = null;


        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The names passed here are string literals that match the property names. If a property
        /// is renamed without changing its string, bindings to it stop updating.
        /// </summary>
        private void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #endregion
        #region Single Instance

        static OzLidar _instance;

        /// <summary>
        /// Built on first read. If Init returns false, the new object is disposed and null is
        /// returned, so the next read tries again from scratch.
        /// </summary>
        public static OzLidar Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new OzLidar();
                    if (!_instance.Init())
                    {
                        _instance.Dispose();
                        _instance = null;
                    }
                }
                return _instance;
            }
        }

        #endregion

        #region Property Changed Events

        public event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;
        public event EventHandler<AcquisitionStateChangedEventArgs> AcquisitionStateChanged;
        public event EventHandler<OZAcqSettingChangedEventArgs> OZAcqSettingChanged;
        public event EventHandler<CloudConnectionStateChangedEventArgs> CloudConnectingStateChanged;
        #endregion

        #region Query Control
        public ObservableDataSource<OzRawData> RawDatas
        {
            get
            {
                return _rawDatas;
            }
        }

        public ObservableDataSource<LidarStateData> StateDatas
        {
            get
            {
                return _stateDatas;
            }
        }

        public DataLoader DataLoader
        {
            get { return _dataLoader; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Creates the DataLoader with the diagnostic flag from settings and creates the timer
        /// without starting it. It returns true once both exist. Polling does not begin here; it
        /// begins when ConnectionState becomes Connected.
        /// </summary>
        private bool Init()
        {

            bool isInited = false;

            _dataLoader = new DataLoader();
            _dataLoader.Dignostic = Properties.Settings.Default.Dignostic;

            if (_dataLoader != null)
            {
                // A Timer built with only a callback has an infinite due time and period, so it
                // stays idle until Change is called.
                _tmrForRTData = new Timer(OnQueryRTDataTimer);

                isInited = true;
            }

            return isInited;
        }

        #endregion

        #region Properties

        #region DEV

        /// <summary>
        /// Changing the ID raises PropertyChanged first and then clears the old device's data.
        /// Handlers therefore see the new ID while the collections still hold the previous device's
        /// records.
        /// </summary>
        public Guid DevID
        {
            get
            {
                return _devID;
            }
            set
            {
                if (_devID != value)
                {
                    Guid oldValue = _devID;
                    _devID = value;
                    NotifyPropertyChanged("DevID");
                    OnIDChanged(oldValue, _devID);
                }
            }
        }

        public string DevName
        {
            get { return _devName; }
            set
            {
                if (_devName != value)
                {
                    _devName = value;
                    NotifyPropertyChanged("DevName");
                }
            }
        }

        public string CloudDevName
        {
            get { return _cloudDevName; }
            set
            {
                if (_cloudDevName != value)
                {
                    _cloudDevName = value;
                    NotifyPropertyChanged("CloudDevName");
                }
            }
        }

        public float StorageTotal
        {
            get { return _storageTotal; }
            set
            {
                if (_storageTotal != value)
                {
                    _storageTotal = value;
                    NotifyPropertyChanged("StorageTotal");
                }
            }
        }

        public float CoolerTemperature
        {
            get { return _coolertemperature; }
            set
            {
                if (_coolertemperature != value)
                {
                    _coolertemperature = value;
                    NotifyPropertyChanged("CoolerTemperature");
                }
            }
        }


        public string FirmwareVersion
        {
            get { return _firmwareVersion; }
            set
            {
                if (_firmwareVersion != value)
                {
                    _firmwareVersion = value;
                    NotifyPropertyChanged("FirmwareVersion");
                }
            }
        }


        /// <summary>
        /// The same object is handed to the DataLoader, so the loader's computations use whatever
        /// parameters were last assigned here.
        /// </summary>
        public OzComputeParam ComputeParam
        {
            get { return _computeParam; }
            set
            {
                if (_computeParam != value)
                {
                    _computeParam = value;
                    _dataLoader.ComputeParam = value;
                    NotifyPropertyChanged("ComputeParam");
                }
            }
        }

        public LaserType Type
        {
            get
            {
                return _type;
            }
            set
            {
                if (_type != value)
                {
                    _type = value;
                    NotifyPropertyChanged("Type");
                }
            }
        }

        /// <summary>
        /// Zero and negative values are ignored without any notification: setting 0 or -1 keeps the
        /// previous span. A new span takes effect on the next timer pass, which trims the
        /// collections to the new window.
        /// </summary>
        public double TimeSpan
        {
            get { return _timeSpan; }
            set
            {
                if (_timeSpan != value)
                {
                    if (value > 0)
                    {
                        _timeSpan = value;
                        NotifyPropertyChanged("TimeSpan");
                    }
                }
            }
        }

        public ulong MaxShotCount
        {
            get { return _maxShotCount; }
            set
            {
                if (_maxShotCount != value)
                {
                    _maxShotCount = value;
                    NotifyPropertyChanged("MaxShotCount");
                }
            }
        }
        public ulong LaserShotCount
        {
            get { return _laserShotCount; }
            set
            {
                if (_laserShotCount != value)
                {
                    _laserShotCount = value;
                    NotifyPropertyChanged("LaserShotCount");
                }
            }
        }
        /// <summary>
        /// Arrays are compared by reference. Assigning a new array with the same contents still
        /// raises PropertyChanged, while changing elements of the current array in place raises
        /// nothing.
        /// </summary>
        public float[] AvaliableResolution
        {
            get { return _avaliableResolution; }
            set
            {
                if (_avaliableResolution != value)
                {
                    _avaliableResolution = value;
                    NotifyPropertyChanged("AvaliableResolution");
                }
            }
        }

        public float[] AvaliableFreq
        {
            get { return _avaliableFreq; }
            set
            {
                if (_avaliableFreq != value)
                {
                    _avaliableFreq = value;
                    NotifyPropertyChanged("AvaliableFreq");
                }
            }
        }

        /// <summary>
        /// PropertyChanged is raised before AcquisitionStateChanged. The event carries the previous
        /// and new state so handlers can react to particular transitions.
        /// </summary>
        public ItemStatu AcquisitionState
        {
            get
            {
                return _acqState;
            }
            set
            {
                if (_acqState != value)
                {
                    ItemStatu oldState = _acqState;
                    _acqState = value;
                    NotifyPropertyChanged("AcquisitionState");
                    if (AcquisitionStateChanged != null)
                        AcquisitionStateChanged(this, new AcquisitionStateChangedEventArgs()
                        {
                            OldState = oldState,
                            NewState = value
                        });
                }
            }
        }

        public int AcquisitionError
        {
            get { return _acqError; }
            set
            {
                if (_acqError != value)
                {
                    _acqError = value;
                    NotifyPropertyChanged("AcquisitionError");
                }
            }
        }

        /// <summary>
        /// Null may be assigned. PropertyChanged is still raised, but OZAcqSettingChanged is
        /// skipped. A null setting also keeps the timer pass from re-arming and is what
        /// StartAcquisition would send.
        /// </summary>
        public OZAcqSetting AcquisitionSetting
        {
            get
            {
                return _acqSetting;
            }
            set
            {
                if (_acqSetting != value)
                {
                    OZAcqSetting oldValue = _acqSetting;
                    _acqSetting = value;

                    NotifyPropertyChanged("AcquisitionSetting");
                    if (OZAcqSettingChanged != null)
                    {
                        if (value != null)
                        {
                            OZAcqSettingChanged(this, new OZAcqSettingChangedEventArgs()
                                                    {
                                                        OldSetting = oldValue,
                                                        NewSetting = value
                                                    });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A plain value slot. The only writer shown is ResetAllStates, which sets it to 0.
        /// </summary>
        public int AcquisitionProgress
        {
            get
            {
                return _acqProgress;
            }
            set
            {
                if (_acqProgress != value)
                {
                    _acqProgress = value;
                    NotifyPropertyChanged("AcquisitionProgress");
                }
            }
        }


        public float DevConsumption
        {
            get
            {
                return _devConsumption;
            }
            set
            {
                if (_devConsumption != value)
                {
                    _devConsumption = value;
                    NotifyPropertyChanged("DevConsumption");
                }
            }
        }


        public float LaserFreq
        {
            get
            {
                return _laserFreq;
            }
            set
            {
                if (_laserFreq != value)
                {
                    _laserFreq = value;
                    NotifyPropertyChanged("LaserFreq");
                }
            }
        }


        public float Energy266
        {
            get
            {
                return _energy266;
            }
            set
            {
                if (_energy266 != value)
                {
                    _energy266 = value;
                    NotifyPropertyChanged("Energy266");
                }
            }
        }

        public float Energy289
        {
            get
            {
                return _energy289;
            }
            set
            {
                if (_energy289 != value)
                {
                    _energy289 = value;
                    NotifyPropertyChanged("Energy289");
                }
            }
        }

        public float Energy316
        {
            get
            {
                return _energy316;
            }
            set
            {
                if (_energy316 != value)
                {
                    _energy316 = value;
                    NotifyPropertyChanged("Energy316");
                }
            }
        }

        public bool IsSystemOn
        {
            get
            {
                return _isSystemOn;
            }
            set
            {
                if (_isSystemOn != value)
                {
                    _isSystemOn = value;
                    NotifyPropertyChanged("IsSystemOn");
                }
            }
        }


        public bool IsPumpOn
        {
            get
            {
                return _isPumpOn;
            }
            set
            {
                if (_isPumpOn != value)
                {
                    _isPumpOn = value;
                    NotifyPropertyChanged("IsPumpOn");
                }
            }
        }

        public bool IsLaserOn
        {
            get
            {
                return _isLaserOn;
            }
            set
            {
                if (_isLaserOn != value)
                {
                    _isLaserOn = value;
                    NotifyPropertyChanged("IsLaserOn");
                }
            }
        }

        public bool IsShutterOpen
        {
            get
            {
                return _isShutterOpen;
            }
            set
            {
                if (_isShutterOpen != value)
                {
                    _isShutterOpen = value;
                    NotifyPropertyChanged("IsShutterOpen");
                }
            }
        }

        public bool IsWaterFlow
        {
            get
            {
                return _isWaterFlow;
            }
            set
            {
                if (_isWaterFlow != value)
                {
                    _isWaterFlow = value;
                    NotifyPropertyChanged("IsWaterFlow");
                }
            }
        }

        public bool IsKeyOn
        {
            get
            {
                return _isKeyOn;
            }
            set
            {
                if (_isKeyOn != value)
                {
                    _isKeyOn = value;
                    NotifyPropertyChanged("IsKeyOn");
                }
            }
        }

        public bool IsAutoPeaking
        {
            get
            {
                return _isAutoPeaking;
            }
            set
            {
                if (_isAutoPeaking != value)
                {
                    _isAutoPeaking = value;
                    NotifyPropertyChanged("IsAutoPeaking");
                }
            }
        }

        public bool IsTracking
        {
            get
            {
                return _isTracking;
            }
            set
            {
                if (_isTracking != value)
                {
                    _isTracking = value;
                    NotifyPropertyChanged("IsTracking");
                }
            }
        }

        public bool IntWaterFlow
        {
            get
            {
                return _intWaterFlow;
            }
            set
            {
                if (_intWaterFlow != value)
                {
                    _intWaterFlow = value;
                    NotifyPropertyChanged("IntWaterFlow");
                }
            }
        }

        public bool IntWaterTemp
        {
            get
            {
                return _intWaterTemp;
            }
            set
            {
                if (_intWaterTemp != value)
                {
                    _intWaterTemp = value;
                    NotifyPropertyChanged("IntWaterTemp");
                }
            }
        }

        public bool IntWaterLevel
        {
            get
            {
                return _intWaterLevel;
            }
            set
            {
                if (_intWaterLevel != value)
                {
                    _intWaterLevel = value;
                    NotifyPropertyChanged("IntWaterLevel");
                }
            }
        }


        public bool IntShutter
        {
            get
            {
                return _intShutter;
            }
            set
            {
                if (_intShutter != value)
                {
                    _intShutter = value;
                    NotifyPropertyChanged("IntShutter");
                }
            }
        }

        /// <summary>
        /// An integer code with -1 as its starting value. It is raised like the others but left
        /// alone by ResetAllStates.
        /// </summary>
        public int LaserState
        {
            get
            {
                return _laserState;
            }
            set
            {
                if (_laserState != value)
                {
                    _laserState = value;
                    NotifyPropertyChanged("LaserState");
                }
            }
        }

        public int APMState
        {
            get
            {
                return _apmState;
            }
            set
            {
                if (_apmState != value)
                {
                    _apmState = value;
                    NotifyPropertyChanged("APMState");
                }
            }
        }

        public float TempWater
        {
            get
            {
                return _tempWater;
            }
            set
            {
                if (_tempWater != value)
                {
                    _tempWater = value;
                    NotifyPropertyChanged("TempWater");
                }
            }
        }

        public float TempCrystal
        {
            get
            {
                return _tempCrystal;
            }
            set
            {
                if (_tempCrystal != value)
                {
                    _tempCrystal = value;
                    NotifyPropertyChanged("TempCrystal");
                }
            }
        }

        public float GasPressure
        {
            get
            {
                return _gasPressure;
            }
            set
            {
                if (_gasPressure != value)
                {
                    _gasPressure = value;
                    NotifyPropertyChanged("GasPressure");
                }
            }
        }

        public float DeviceTemperature
        {
            get
            {
                return _devTemperature;
            }
            set
            {
                if (_devTemperature != value)
                {
                    _devTemperature = value;
                    NotifyPropertyChanged("DeviceTemperature");
                }
            }
        }
        public float DeviceHumidity
        {
            get
            {
                return _devHumidity;
            }
            set
            {
                if (_devHumidity != value)
                {
                    _devHumidity = value;
                    NotifyPropertyChanged("DeviceHumidity");
                }
            }
        }

        public float Temperature
        {
            get
            {
                return _temperature;
            }
            set
            {
                if (_temperature != value)
                {
                    _temperature = value;
                    NotifyPropertyChanged("Temperature");
                }
            }
        }

        public float Humidity
        {
            get
            {
                return _humidity;
            }
            set
            {
                if (_humidity != value)
                {
                    _humidity = value;
                    NotifyPropertyChanged("Humidity");
                }
            }
        }

        public float Baro
        {
            get
            {
                return _baro;
            }
            set
            {
                if (_baro != value)
                {
                    _baro = value;
                    NotifyPropertyChanged("Baro");
                }
            }
        }

        public float WindSpeed
        {
            get
            {
                return _windSpeed;
            }
            set
            {
                if (_windSpeed != value)
                {
                    _windSpeed = value;
                    NotifyPropertyChanged("WindSpeed");
                }
            }
        }

        public float WindDirection
        {
            get
            {
                return _windDir;
            }
            set
            {
                if (_windDir != value)
                {
                    _windDir = value;
                    NotifyPropertyChanged("WindDirection");
                }
            }
        }

        public float CrystalTemperature
        {
            get { return _crystalTemperature; }
            set
            {
                if (_crystalTemperature != value)
                {
                    _crystalTemperature = value;
                    NotifyPropertyChanged("CrystalTemperature");
                }
            }
        }


        /// <summary>
        /// Reset to null by ResetAllStates.
        /// </summary>
        public GeoLocation Location
        {
            get
            {
                return _loc;
            }
            set
            {
                if (_loc != value)
                {
                    _loc = value;
                    NotifyPropertyChanged("Location");
                }
            }
        }


        public ItemStatu LaserStatu
        {
            get
            {
                return _laserStatu;
            }
            set
            {
                if (_laserStatu != value)
                {
                    _laserStatu = value;
                    NotifyPropertyChanged("LaserStatu");
                }
            }
        }

        public ItemStatu GasSensorStatu
        {
            get
            {
                return _gasSensorStatu;
            }
            set
            {
                if (_gasSensorStatu != value)
                {
                    _gasSensorStatu = value;
                    NotifyPropertyChanged("GasSensorStatu");
                }
            }
        }

        public ItemStatu WeatherSensorStatu
        {
            get
            {
                return _weatherSensorStatu;
            }
            set
            {
                if (_weatherSensorStatu != value)
                {
                    _weatherSensorStatu = value;
                    NotifyPropertyChanged("WeatherSensorStatu");
                }
            }
        }

        public ItemStatu THSensorStatu
        {
            get
            {
                return _tHSensorStatu;
            }
            set
            {
                if (_tHSensorStatu != value)
                {
                    _tHSensorStatu = value;
                    NotifyPropertyChanged("THSensorStatu");
                }
            }
        }

        public ItemStatu ADCardStatu
        {
            get
            {
                return _aDCardStatu;
            }
            set
            {
                if (_aDCardStatu != value)
                {
                    _aDCardStatu = value;
                    NotifyPropertyChanged("ADCardStatu");
                }
            }
        }

        public LidarStateData LidarState
        {
            get
            {
                return _lidarState;
            }
            set
            {
                if (_lidarState != value)
                {
                    _lidarState = value;
                    NotifyPropertyChanged("LidarState");
                }
            }
        }
        #endregion

        #region LAN Connection

        public string Address
        {
            get
            {
                return _address;
            }
            set
            {
                if (_address != value)
                {
                    _address = value;
                    NotifyPropertyChanged("Address");
                }
            }
        }

        /// <summary>
        /// The flag is stored before the request is forwarded, so it reflects what was asked for,
        /// not whether the endpoint succeeded. With no endpoint set, the flag still changes and
        /// notifies but nothing is sent. PropertyChanged is raised only after ActivingAsync or
        /// Deactive returns.
        /// </summary>
        public bool IsActived
        {
            get { return _isActived; }
            set
            {
                if (_isActived != value)
                {
                    _isActived = value;

                    if (_isActived)
                        ActivingAsync();
                    else
                        Deactive();
                    NotifyPropertyChanged("IsActived");
                }
            }
        }
        //正在激活
        public void ActivingAsync()
        {
            // Without an endpoint, the activation request is silently dropped.
            if (EndPoint != null)
                EndPoint.ActivingAsync();
        }

        #endregion
        #region Cloud Connection
        /// <summary>
        /// This setter raises no PropertyChanged, so bindings do not see endpoint swaps. Passing
        /// null only detaches the current endpoint.
        /// </summary>
        public IRemoterEndPoint EndPoint
        {
            get
            {
                return _endPoint;
            }
            set
            {
                if (_endPoint != value)
                {
                    IRemoterEndPoint oldEndPoint = _endPoint;
                    _endPoint = value;
                    OnEndPointChanged(oldEndPoint, _endPoint);
                }
            }
        }

        /// <summary>
        /// The old endpoint's Consumer is cleared first, so a replaced endpoint no longer refers to
        /// this object. The new one then receives this object as its Consumer.
        /// </summary>
        private void OnEndPointChanged(IRemoterEndPoint oldEndPoint, IRemoterEndPoint newEndPoint)
        {
            if (oldEndPoint != null)
                oldEndPoint.Consumer = null;
            if (newEndPoint != null)
                newEndPoint.Consumer = this;
        }

        #endregion
        #endregion

        #region Property Changed Handers

        /// <summary>
        /// Clears the DataLoader and both observable collections, then points the loader at the new
        /// ID. Records from two devices therefore never sit in the same window, and the next timer
        /// pass refills from the start of the time window because the collections are empty.
        /// </summary>
        private void OnIDChanged(Guid oldID, Guid newID)
        {
            _dataLoader.ClearData();
            RawDatas.Collection.Clear();
            StateDatas.Collection.Clear();

            _dataLoader.DevID = newID;

        }
        /// <summary>
        /// PropertyChanged is raised first. OnConnectingStateChanged then applies the timer and
        /// acquisition side effects and raises ConnectionStateChanged.
        /// </summary>
        public ConnectionState ConnectionState
        {
            get
            {
                return _connState;
            }
            set
            {
                if (_connState != value)
                {
                    ConnectionState oldState = _connState;
                    _connState = value;
                    NotifyPropertyChanged("ConnectionState");
                    OnConnectingStateChanged(oldState, value);
                }
            }
        }


        /// <summary>
        /// Only three states have effects; any other state leaves the timer as it was.
        /// ConnectionStateChanged is raised after the side effects, so handlers already see the
        /// timer stopped and acquisition unavailable. For example, going from Connected to
        /// ConnectionLost sets AcquisitionState to Unavaliable (raising its own event if it
        /// changed), stops the timer, and then reports OldState Connected and NewState
        /// ConnectionLost.
        /// </summary>
        private void OnConnectingStateChanged(ConnectionState oldState, ConnectionState newState)
        {
            switch (newState)
            {
                case ConnectionState.Disconnected:
                case ConnectionState.ConnectionLost:
                    AcquisitionState = ItemStatu.Unavaliable;
                    StopRTDataTimer();
                    break;
                case ConnectionState.Connected:
                    // A due time of 0 seconds runs the first pass right away on a thread-pool
                    // thread. Later passes are scheduled by the pass itself.
                    StartRTDataTimer(0);
                    break;
                default:
                    break;
            }
            if (ConnectionStateChanged != null)
                ConnectionStateChanged(this, new ConnectionStateChangedEventArgs() { OldState = oldState, NewState = newState });
        }

        /// <summary>
        /// Unlike ConnectionState, this state only notifies and raises its event; it does not start
        /// or stop the timer.
        /// </summary>
        public CloudConnectingStates CloudConnectingState
        {
            get
            {
                return _cloudConnectingState;
            }
            set
            {
                if (_cloudConnectingState != value)
                {
                    CloudConnectingStates oldState = _cloudConnectingState;
                    _cloudConnectingState = value;
                    NotifyPropertyChanged("CloudConnectingState");
                    if (CloudConnectingStateChanged != null)
                        CloudConnectingStateChanged(this, new CloudConnectionStateChangedEventArgs()
                        {
                            OldState = oldState,
                            NewState = value
                        });
                }
            }
        }
        #endregion

        #region Service Call Member

        /// <summary>
        /// Sends the current AcquisitionSetting, which may be null. These service calls need
        /// EndPoint to be set: unlike ActivingAsync and Deactive, they do not check it first.
        /// </summary>
        public void StartAcquisition()
        {
            EndPoint.StartAcquisitionAsync(AcquisitionSetting);
        }

        public void StopAcquisition()
        {
            EndPoint.StopAcquisitionAsync();
        }

        public void StartTuningCrystal()
        {
            EndPoint.StartTuningCrystal();
        }

        public void AbortTuningCrystal()
        {
            EndPoint.AbortTuningCrystal();
        }

        public void DoAPM()
        {
            EndPoint.DoAPM();
        }

        /// <summary>
        /// Returns whatever the endpoint reports for the upload. ComputeParam is not updated here,
        /// so a caller that wants the DataLoader to use the same values must also assign
        /// ComputeParam.
        /// </summary>
        public bool UploadAlgrithmParams(OzComputeParam param)
        {
            return EndPoint.UploadAlgrithmParams(param);
        }

        #endregion
        #region Lidar Control Member

        /// <summary>
        /// Also called when IsActived becomes false and from Dispose. With no endpoint it does
        /// nothing.
        /// </summary>
        public void Deactive()
        {
            if (EndPoint != null)
                EndPoint.Deactive();
        }

        #endregion

        #region Query RT Data

        /// <summary>
        /// Runs on a thread-pool thread each time the timer fires. It works out the window start,
        /// trims old records from the DataLoader and both collections, appends newer records from
        /// the endpoint, and then decides whether to schedule the next pass.
        /// </summary>
        private void OnQueryRTDataTimer(object state)
        {
            // Start of the kept window. For example, at 14:00 with TimeSpan 2, dtFrom is 12:00,
            // and anything acquired before 12:00 is dropped.
            DateTime dtFrom = DateTime.Now.AddHours(-_timeSpan);

            _dataLoader.ClearDataBefore(dtFrom);
            // BeginLoadingRawData here and EndLoadingRawData below enclose every AddRawData and
            // AddLidarStateData call of this pass.
            _dataLoader.BeginLoadingRawData();

            // The trimming and appending for each collection happen between SuspendUpdate and
            // ResumeUpdate on that data source.
            RawDatas.SuspendUpdate();
            // Removal stops at the first record that is not older than dtFrom. This is correct
            // only because records are appended oldest-first.
            while (RawDatas.Collection.Count != 0 && RawDatas.Collection[0].AcquiredAt < dtFrom)
                RawDatas.Collection.RemoveAt(0);

            // Asks only for records newer than what is already held: from the last kept record's
            // time, or from dtFrom when the collection is empty. For example, if the last record
            // was acquired at 13:59:50, the query runs from 13:59:50 to now.
            QueryRawData(RawDatas.Collection.Count == 0 ? dtFrom : RawDatas.Collection.Last<OzRawData>().AcquiredAt, DateTime.Now);
            RawDatas.ResumeUpdate();

            // State records get the same trim-then-append treatment, using their own last
            // AcquiredAt.
            StateDatas.SuspendUpdate();
            while (StateDatas.Collection.Count != 0 && StateDatas.Collection[0].AcquiredAt < dtFrom)
                StateDatas.Collection.RemoveAt(0);

            QueryStateData(StateDatas.Collection.Count == 0 ? dtFrom : StateDatas.Collection.Last<LidarStateData>().AcquiredAt, DateTime.Now);
            StateDatas.ResumeUpdate();

            // Closes the loading bracket after both queries and before any re-arming, so the
            // loader has finished with this pass before the next one can be scheduled.
            _dataLoader.EndLoadingRawData();

            // Reschedules only when an acquisition setting exists and the connection has not
            // dropped during the pass (Disconnected and ConnectionLost stop the timer). Else
            // polling stops after this pass until the connection state starts it again.
            if (AcquisitionSetting != null && ConnectionState != ConnectionState.Disconnected &&
                ConnectionState != ConnectionState.ConnectionLost)
                StartRTDataTimer(AcquisitionSetting.AcqTime < 10 ? 10 : AcquisitionSetting.AcqTime);
        }

        /// <summary>
        /// Opens a query on the endpoint for the range, then pulls records one at a time until
        /// GetNextOzData returns null. Each record goes into both the observable collection and the
        /// DataLoader, so the two hold the same set.
        /// </summary>
        private void QueryRawData(DateTime dtFrom, DateTime dtTo)
        {
            try
            {
                EndPoint.BeginQueryData(dtFrom, dtTo, BoundType.LowerBound);
                OzRawData collItem = null;
                while (true)
                {
                    collItem = EndPoint.GetNextOzData();
                    if (collItem == null)
                        break;
                    _rawDatas.Collection.Add(collItem);

                    _dataLoader.AddRawData(collItem);
                }
            }
            catch { }
        }

        /// <summary>
        /// Same pull-until-null pattern as QueryRawData, for state records. It feeds StateDatas and
        /// the DataLoader's state data.
        /// </summary>
        private void QueryStateData(DateTime dtFrom, DateTime dtTo)
        {
            try
            {
                EndPoint.BeginQueryStateData(dtFrom, dtTo, BoundType.LowerBound);

                LidarStateData collItem = null;
                while (true)
                {
                    collItem = EndPoint.GetNextOzStateData();
                    if (collItem == null)
                        break;
                    _stateDatas.Collection.Add(collItem);
                    _dataLoader.AddLidarStateData(collItem);
                }
            }
            catch { }

        }

        #endregion

        #region RT Data Timer

        /// <summary>
        /// Converts seconds to milliseconds and sets an infinite period, so each call yields a
        /// single callback, and a new call replaces any pending due time. For example, AcqTime 3 is
        /// raised to the 10-second floor and becomes 10000 ms, while AcqTime 60 becomes 60000 ms.
        /// </summary>
        private void StartRTDataTimer(int timeInterval)
        {
            _tmrForRTData.Change(timeInterval * 1000, Timeout.Infinite);
        }

        /// <summary>
        /// Cancels any pending callback. A pass that is already running still finishes, and then it
        /// checks the connection state before re-arming.
        /// </summary>
        private void StopRTDataTimer()
        {
            _tmrForRTData.Change(Timeout.Infinite, Timeout.Infinite);
        }
        #endregion

        //重设所有状态
        public void ResetAllStates()
        {
            // Every value goes through its property setter, so each change raises PropertyChanged,
            // and the NaN fields raise it even when they already held NaN. Setting
            // AcquisitionState may also raise AcquisitionStateChanged. The on/off flags,
            // LaserState, APMState, and the water, crystal and cooler temperatures are left
            // unchanged.
            AcquisitionState = ItemStatu.Unavaliable;
            AcquisitionError = 0;
            AcquisitionProgress = 0;
            DevConsumption = float.NaN;
            LaserShotCount = 0;
            LaserFreq = float.NaN;
            Energy266 = float.NaN;
            Energy289 = float.NaN;
            Energy316 = float.NaN;
            GasPressure = float.NaN;
            Location = null;

            DeviceTemperature = float.NaN;
            DeviceHumidity = float.NaN;
            Temperature = float.NaN;
            Humidity = float.NaN;
            Baro = float.NaN;
            WindDirection = float.NaN;
            WindSpeed = float.NaN;

            LaserStatu = ItemStatu.Unavaliable;
            ADCardStatu = ItemStatu.Unavaliable;
            GasSensorStatu = ItemStatu.Unavaliable;
            THSensorStatu = ItemStatu.Unavaliable;
            WeatherSensorStatu = ItemStatu.Unavaliable;
        }

        /// <summary>
        /// The only step is asking the endpoint to deactivate, which does nothing when no endpoint
        /// is set. Instance calls this when Init fails.
        /// </summary>
        public void Dispose()
        {
            Deactive();
        }

    }
}
