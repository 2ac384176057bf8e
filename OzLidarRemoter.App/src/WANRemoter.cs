/*
 * Drives a lidar through a cloud proxy. A background session thread logs in, asks the cloud for
 * the device the consumer names, and copies that device's basic information into the consumer. It
 * then polls connection, acquisition, running parameters, item status and laser status every two
 * seconds. Commands and data queries from other callers go straight through the same proxy client.
 * The paged readers need BeginQueryData or BeginQueryStateData first, because the bound given
 * there is reused by the later GetNext calls.
 */
using System;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.ServiceModel;
using AVORS.OzData;
using AVORS.OzDCUData;
using AVORS.MatrixAuth.Data;
using LidarWare.Tools;
using OzMatrixData;
using OzMX;

namespace OzLidarRemoter.App
{
    /// <summary>
    /// Reaches the lidar through the cloud service. Proxy holds the stored login; every lidar call
    /// goes through its client.
    /// </summary>
    public class WANRemoter : IRemoterEndPoint
    {
        /// <summary>
        /// One proxy serves the whole lifetime of this object. Login, the session thread and every
        /// command share it, so whatever client the session thread's login leaves in place is the
        /// one all commands use.
        /// </summary>
        MXProxy _proxy = new MXProxy();
        /// <summary>
        /// These hold the bounds from the last BeginQueryData and BeginQueryStateData calls.
        /// GetNextOzData and GetNextOzStateData reuse them and fall back to Upward before any query
        /// has been made.
        /// </summary>
        BoundType _rawBound = BoundType.Upward;
        BoundType _stateBound = BoundType.Upward;

        public MXProxy Proxy
        {
            get { return _proxy; }
        }

        /// <summary>
        /// 用保存的用户信息登录云端
        /// </summary>
        public Errors Login()
        {
            // Any failed login, a timeout included, is reported as AccessDenied here; only the
            // session thread tells timeouts apart.
            return Connect() == LoginResult.Success ? Errors.Success : Errors.AccessDenied;
        }

        private LoginResult Connect()
        {
            // The server address is read from settings on every attempt, so a changed Server
            // setting applies at the next login.
            _proxy.ServiceURL = Properties.Settings.Default.Server;
            return _proxy.Connect();
        }

        /// <summary>
        /// Starts the session thread and returns at once. The thread repeats WorkingProcess while
        /// the consumer is active. An exception is traced, and the next pass starts with no pause.
        /// The thread is a foreground thread, so it keeps the process alive until IsActived turns
        /// false.
        /// </summary>
        public override void ActivingAsync()
        {
            // Same session thread as LANRemoter's; leaving it logs out of the cloud.
            Thread thread = new Thread((param) =>
            {
                while (Consumer.IsActived)
                {
                    try
                    {
                        WorkingProcess();
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex);
                    }
                    finally
                    {
                        // This runs after successful, failed and throwing passes alike, so device
                        // states from one pass never carry into the next login attempt.
                        OzLidar.Instance.ResetAllStates();
                    }
                }

                _proxy.Logout();
                Consumer.ConnectionState = ConnectionState.Disconnected;
                Consumer.CloudConnectingState = CloudConnectingStates.Idle;
            });

            thread.Start();
        }

        public override void Deactive()
        {
            if (Consumer != null)
            {
                // Waits in 200 ms steps only while the consumer is already inactive and the
                // session thread has not yet reported Disconnected. If the consumer is still
                // active, the wait is skipped. Either way the state is then forced to
                // Disconnected.
                while (Consumer.ConnectionState != ConnectionState.Disconnected && Consumer.IsActived == false)
                {
                    Thread.Sleep(200);
                }

                Consumer.ConnectionState = ConnectionState.Disconnected;
            }
        }

        public override void StartAcquisitionAsync(OZAcqSetting setting)
        {
            _proxy.Client.StartAcquisition(setting);
        }

        public override void StopAcquisitionAsync()
        {
            _proxy.Client.StopAcquisition();
        }

        public override void BeginQueryData(DateTime dtFrom, DateTime dtTo, BoundType type)
        {
            _rawBound = type;
            _proxy.Client.BeginQueryOzRawData(dtFrom, dtTo, type);
        }

        public override OzRawData GetNextOzData()
        {
            return GetNextOzRawData(_rawBound);
        }

        public override OzRawData GetNextOzRawData(BoundType bound)
        {
            // The cloud returns its own record type, which ToOzRawData converts.
            return _proxy.Client.GetNextOzRawData(bound).ToOzRawData();
        }

        public override void StartTuningCrystal()
        {
            _proxy.Client.TuningCrystalAsync();
        }

        public override void AbortTuningCrystal()
        {
            _proxy.Client.AbortTuningCrystal();
        }

        public override void BeginQueryStateData(DateTime dtFrom, DateTime dtTo, BoundType option)
        {
            _stateBound = option;
            _proxy.Client.BeginQueryLidarStateData(dtFrom, dtTo, option);
        }

        public override LidarStateData GetNextOzStateData()
        {
            return _proxy.Client.GetNextLidarStateData(_stateBound);
        }

        public override void DoAPM()
        {
            _proxy.Client.DoAPM();
        }

        /// <summary>
        /// Any exception from the upload is swallowed and reported as false, the same result as a
        /// refused upload.
        /// </summary>
        public override bool UploadAlgrithmParams(OzComputeParam param)
        {
            bool ret = false;
            try
            {
                ret = _proxy.Client.UploadDefaultAlgrithmParams(param);
            }
            catch
            {
            }
            return ret;
        }

        /// <summary>
        /// Runs one session pass. It marks both states Connecting and logs in only when there is no
        /// open client. It then opens the named device, copies its basic information and its
        /// current acquisition state, setting and compute parameters, and polls until the consumer
        /// is deactivated. A failure at login or device lookup sets a cloud state, waits two
        /// seconds and returns, so the outer loop retries about every two seconds. An exception
        /// from any cloud call leaves through ActivingAsync's catch.
        /// </summary>
        private void WorkingProcess()
        {
            Consumer.CloudConnectingState = CloudConnectingStates.Connecting;
            Consumer.ConnectionState = ConnectionState.Connecting;

            // The session ends on a terminating call or a dropped link, so each pass logs in again
            // unless the client is still open.
            if (_proxy.Client == null || _proxy.Client.State != CommunicationState.Opened)
            {
                LoginResult result = Connect();
                if (result != LoginResult.Success)
                {
                    // A Timeout result becomes ServerNotReachable; every other failure becomes
                    // AccessDenied.
                    Consumer.CloudConnectingState = result == LoginResult.Timeout ?
                        CloudConnectingStates.ServerNotReachable : CloudConnectingStates.AccessDenied;
                    // The pause keeps failed attempts about two seconds apart; returning lets
                    // ActivingAsync reset the states and try again.
                    Thread.Sleep(2000);
                    return;
                }
            }

            // Looks up the lidar named by the consumer's CloudDevName; a null reply is treated as
            // a missing device.
            OzLidarBasicInfo info = _proxy.Client.AccessLidar(Consumer.CloudDevName, 0);
            if (info == null)
            {
                Consumer.CloudConnectingState = CloudConnectingStates.PMTDevNotExists;
                Thread.Sleep(2000);
                return;
            }
            Consumer.CloudConnectingState = CloudConnectingStates.Ok;

            // The device type goes to the shared OzLidar instance, and the rest of the basic
            // information goes to the consumer.
            OzLidar.Instance.Type = info.DevType;
            Consumer.DevID = info.DevID;
            Consumer.DevName = info.DevName;
            Consumer.FirmwareVersion = info.FirmwareVersion;
            Consumer.MaxShotCount = info.MaxShotCount;
            Consumer.AvaliableResolution = info.AvaliableResolution;
            Consumer.AvaliableFreq = info.AvaliableFreq;

            AcquisitionState state = _proxy.Client.GetAcquisitionState();
            Consumer.AcquisitionState = state.State;
            Consumer.AcquisitionError = state.Error;
            Consumer.AcquisitionSetting = _proxy.Client.GetAcquisitionSetting();
            Consumer.ComputeParam = _proxy.Client.GetComputeParam(null);

            // This loop ends only when the consumer is deactivated or a cloud call throws.
            while (Consumer.IsActived)
            {
                // ConnectionState follows the cloud's link to the lidar, not the cloud login,
                // which CloudConnectingState already reports as Ok.
                Consumer.ConnectionState = ToConnectionState(_proxy.Client.GetConnectingState());
                // UpdateState must run before UpdateItemStatu, because UpdateItemStatu copies the
                // acquisition state that UpdateState has just stored.
                UpdateState();
                UpdateItemStatu();
                UpdateLaserStatus();

                Thread.Sleep(2000);
            }
        }

        /// <summary>
        /// Connected and Connecting map one to one, and every other value becomes Disconnected, so
        /// this path never yields Disconnecting or ConnectionLost.
        /// </summary>
        private static ConnectionState ToConnectionState(OzDevConnectionState state)
        {
            switch (state)
            {
                case OzDevConnectionState.Connected:
                    return ConnectionState.Connected;
                case OzDevConnectionState.Connecting:
                    return ConnectionState.Connecting;
                default:
                    return ConnectionState.Disconnected;
            }
        }

        private void UpdateState()
        {
            AcquisitionState state = _proxy.Client.GetAcquisitionState();

            // As in LANRemoter: the setting is refetched on a change into a non-Idle state.
            if (state.State != Consumer.AcquisitionState &&
               state.State != ItemStatu.Idle)
            {
                // For example, a move from Idle to any other state fetches the new setting, while
                // a return to Idle or an unchanged state makes no extra call.
                Consumer.AcquisitionSetting = _proxy.Client.GetAcquisitionSetting();
            }

            // The new state is stored only after the comparison above, which needs the previous
            // value.
            Consumer.AcquisitionState = state.State;
            Consumer.AcquisitionError = state.Error;

            DeviceRunningParameter para = _proxy.Client.GetRunningParameter();

            Consumer.AcquisitionProgress = para.AcqProgress;
            // The reported consumption is scaled down by 1000 before it is stored.
            Consumer.DevConsumption = para.DevConsumption / 1000;
            Consumer.GasPressure = para.GasPressure;
            Consumer.Location = para.Location;
            Consumer.DeviceTemperature = para.DeviceTemperature;
            Consumer.DeviceHumidity = para.DeviceHumidity;

            Consumer.Temperature = para.Temperature;
            Consumer.Humidity = para.Humidity;
            Consumer.Baro = para.Baro;
            Consumer.WindDirection = para.WindDirection;
            Consumer.WindSpeed = para.WindSpeed;
        }

        private void UpdateItemStatu()
        {
            // Each ID looked up below must appear exactly once in the reply. Single throws on a
            // missing or repeated entry, which ends the pass through ActivingAsync's catch.
            OzDeviceItemState[] states = _proxy.Client.GetItemsState();

            Consumer.LaserStatu = states.Single(dev => dev.ID == DevItemStatuOfDCU.Laser).Statu;
            // The AD card status is not read from the item list; it is copied from the acquisition
            // state that UpdateState stored this round.
            Consumer.ADCardStatu = Consumer.AcquisitionState;
            Consumer.GasSensorStatu = states.Single(dev => dev.ID == DevItemStatuOfDCU.GasSensor).Statu;
            Consumer.THSensorStatu = states.Single(dev => dev.ID == DevItemStatuOfDCU.THSensor).Statu;
            Consumer.WeatherSensorStatu = states.Single(dev => dev.ID == DevItemStatuOfDCU.WeatherSensor).Statu;
        }

        private void UpdateLaserStatus()
        {
            LaserStatuCollection col = _proxy.Client.GetLaserStatus();

            Consumer.IsSystemOn = col.IsSystemOn;
            Consumer.IsPumpOn = col.IsPumpOn;
            Consumer.IsLaserOn = col.IsLaserOn;
            Consumer.IsShutterOpen = col.IsShutterOpen;
            Consumer.IsWaterFlow = col.IsWaterFlow;
            Consumer.IsKeyOn = col.IsKeyOn;
            Consumer.IsAutoPeaking = col.IsAutoPeaking;
            Consumer.IsTracking = col.IsTracking;
            Consumer.IntWaterFlow = col.IntWaterFlow;
            Consumer.IntWaterTemp = col.IntWaterTemp;
            Consumer.IntWaterLevel = col.IntWaterLevel;
            Consumer.IntShutter = col.IntShutter;
            Consumer.LaserState = col.LaserState;
            Consumer.APMState = col.APMState;
            Consumer.LaserFreq = col.LaserFreq;
            Consumer.Energy266 = col.Energy266;
            Consumer.Energy289 = col.Energy289;
            Consumer.Energy316 = col.Energy316;
            Consumer.TempWater = col.TempWater;
            Consumer.TempCrystal = col.TempCrystal;
            Consumer.LaserShotCount = col.UserShotCount;
        }
    }
}
