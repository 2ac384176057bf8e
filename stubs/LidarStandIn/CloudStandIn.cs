// Stand-in: the cloud service (OzMX.MXService.IOzDevRemoterService) that MXProxy logs in to at
// net.tcp://server/OzDevRemoterService. It accepts one user and password and relays the lidar
// operations to one DeviceStandIn.
using System;
using System.ServiceModel;
using AVORS.OzData;
using AVORS.OzDCUData;
using LidarWare.Tools;
using OzMX.MXService;

namespace LidarStandIn
{
    /// <summary>
    /// One instance per client session; the device and the accepted user and password are shared
    /// through Configure, so one process serves one cloud configuration at a time.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Single)]
    public class CloudStandIn : IOzDevRemoterService
    {
        private static readonly object ConfigLock = new object();
        private static DeviceStandIn _device;
        private static string _user;
        private static string _password;

        private bool _loggedIn;

        public static void Configure(DeviceStandIn device, string user, string password)
        {
            lock (ConfigLock)
            {
                _device = device;
                _user = user;
                _password = password;
            }
        }

        private static DeviceStandIn Device
        {
            get
            {
                lock (ConfigLock)
                {
                    if (_device == null)
                        throw new InvalidOperationException("CloudStandIn.Configure has not been called.");
                    return _device;
                }
            }
        }

        public bool Login(string loginName, string password)
        {
            string user, pass;
            lock (ConfigLock)
            {
                user = _user;
                pass = _password;
            }
            _loggedIn = user != null && loginName == user
                && password != null && DESEncrypt.Decrypt(password, loginName) == pass;
            return _loggedIn;
        }

        public void Logout()
        {
            _loggedIn = false;
        }

        public OzLidarBasicInfo AccessLidar(string devName, int accType)
        {
            if (!_loggedIn)
                return null;
            OzLidarBasicInfo info = Device.BasicInfo;
            if (info != null && devName == info.DevName)
                return info;
            return null;
        }

        public OzMatrixData.OzDevConnectionState GetConnectingState()
        {
            return OzMatrixData.OzDevConnectionState.Connected;
        }

        public OzComputeParam GetComputeParam(DateTime? dt) { return Device.GetComputeParam(); }

        public int StartAcquisition(OZAcqSetting acqParams)
        {
            Device.StartAcquisition(acqParams);
            return 0;
        }

        public void StopAcquisition() { Device.StopAcquisition(); }
        public OZAcqSetting GetAcquisitionSetting() { return Device.GetAcquisitionSetting(); }
        public DeviceRunningParameter GetRunningParameter() { return Device.GetRunningParameter(); }
        public AcquisitionState GetAcquisitionState() { return Device.GetAcquisitionState(); }
        public OzDeviceItemState[] GetItemsState() { return Device.GetItemState(); }
        public LaserStatuCollection GetLaserStatus() { return Device.GetLaserStatus(); }

        public void BeginQueryOzRawData(DateTime dtFrom, DateTime dtTo, BoundType bound)
        {
            Device.BeginQueryRawData(dtFrom, dtTo, bound);
        }

        public OzDataRawBin GetNextOzRawData(BoundType bound) { return Device.GetNextData(); }

        public void BeginQueryLidarStateData(DateTime dtFrom, DateTime dtTo, BoundType bound)
        {
            Device.BeginQueryLidarStateData(dtFrom, dtTo, bound);
        }

        public LidarStateData GetNextLidarStateData(BoundType bound) { return Device.GetNextLidarStateData(); }

        public void TuningCrystalAsync() { Device.StartTuningCrystal(); }
        public void AbortTuningCrystal() { Device.AbortTuningCrystal(); }

        public int DoAPM()
        {
            Device.StartAPM();
            return 0;
        }

        public bool UploadDefaultAlgrithmParams(OzComputeParam param) { return Device.SetDefaultComputeParam(param); }

        #region Not used by the project

        public bool WebLogin(string loginName, string password) { throw new NotSupportedException(); }

        public LaserType GetLaserType() { throw new NotSupportedException(); }

        public OzDevAgentWeb[] WebAccessOzDevs(int accType, OzMatrixData.OzDevConnectionState? state)
        {
            throw new NotSupportedException();
        }

        public Sailing[] GetSailings(DateTime dtFrom, DateTime dtTo, BoundType bound) { throw new NotSupportedException(); }

        #endregion Not used by the project
    }
}
