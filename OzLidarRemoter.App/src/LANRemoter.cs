/*
 * Connects to the device over the network through a DCUProxy and mirrors its state into the
 * OzLidar Consumer. ActivingAsync starts a worker thread that loops while Consumer.IsActived is
 * true. Each pass connects, copies the device's basic info, acquisition state, settings and
 * compute parameters, reports Connected, then polls state, item statuses and laser status every
 * two seconds. Any exception ends that session: it is traced, OzLidar.Instance.ResetAllStates
 * runs, and the loop connects again. Command and query methods forward straight to the proxy on
 * the caller's thread, and Deactive waits for the worker to report Disconnected.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Diagnostics;
using AVORS.OzDCUClient;
using AVORS.OzData;
using LidarWare.Tools;
using AVORS.OzDCUData;
using System.ServiceModel;

namespace OzLidarRemoter.App
{
    /// <summary>
    /// WCF callbacks are not marshalled to a captured synchronization context and may re-enter
    /// during a call, so code reached from them must not assume the UI thread.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Reentrant)]
    public class LANRemoter : IRemoterEndPoint, IDisposable
    {
        DCUProxy _client = new DCUProxy();

        public LANRemoter()
        {
        }

        #region IOZDuplexClient 回调接口

        public override void ActivingAsync()
        {
            // A foreground thread, so process exit waits until Consumer.IsActived turns false;
            // Consumer must be set before this is called.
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
                        // Runs after every session, whether it ended by an exception or because
                        // IsActived became false, so OzLidar.Instance is reset before either a
                        // reconnect or the final Disconnected.
                        OzLidar.Instance.ResetAllStates();
                    }
                }

                // Set only after the loop sees IsActived false; Deactive waits for this value.
                Consumer.ConnectionState = ConnectionState.Disconnected;
            });

            thread.Start();
        }

        public override void Deactive()
        {
            if (Consumer != null)
            {
                // Waits only while Consumer is already deactivated and the worker has not yet
                // written Disconnected, checking every 200 ms. If IsActived is still true, the
                // loop is skipped and the state is forced to Disconnected at once.
                while (Consumer.ConnectionState != ConnectionState.Disconnected && Consumer.IsActived == false)
                {
                    Thread.Sleep(200);
                }

                Consumer.ConnectionState = ConnectionState.Disconnected;
            }
        }

        #endregion IOZDuplexClient 回调接口

        #region IOZClient 绑定方法

        public override void StartAcquisitionAsync(OZAcqSetting setting)
        {
            _client.StartAcquisition(setting);
        }

        public override void StopAcquisitionAsync()
        {
            _client.StopAcquisition();
        }


        public override OzRawData GetNextOzRawData(BoundType bound)
        {
            return _client.GetNextData().ToOzRawData();
        }

        #endregion IOZClient 绑定方法

        #region Tuning
        /// <summary>
        /// 启动晶体温度扫描
        /// </summary>
        public override void StartTuningCrystal()
        {
            _client.StartTuningCrystal();
        }

        /// <summary>
        /// 停止晶体温度扫描
        /// </summary>
        public override void AbortTuningCrystal()
        {
            _client.AbortTuningCrystal();
        }
        #endregion

        #region Laser
        public override void DoAPM()
        {
            _client.StartAPM();
        }

        /// <summary>
        /// Returns false both when the proxy refuses the parameters and when the call throws.
        /// </summary>
        public override bool UploadAlgrithmParams(OzComputeParam param)
        {
            bool ret = false;

            try
            {
                ret = _client.SetDefaultComputeParam(param);
            }
            catch
            {
            }

            return ret;
        }
        #endregion Laser

        #region OzData

        #region IOZQuery 接口

        /// <summary>
        /// The Upward default applies only when called through a LANRemoter reference; a call
        /// through IRemoterEndPoint must pass the option.
        /// </summary>
        public override void BeginQueryData(DateTime dtFrom, DateTime dtTo, LidarWare.Tools.BoundType option = BoundType.Upward)
        {
            if (_client != null)
                _client.BeginQueryRawData(dtFrom, dtTo, option);
        }

        public override OzRawData GetNextOzData()
        {
            OzRawData ret = null;
            if (_client != null)
                ret= _client.GetNextData().ToOzRawData();

            return ret;
        }

        public override void BeginQueryStateData(DateTime dtFrom, DateTime dtTo, BoundType option)
        {
            if (_client != null)
                _client.BeginQueryLidarStateData(dtFrom, dtTo, option);
        }

        public override LidarStateData GetNextOzStateData()
        {
            LidarStateData ret = null;
            if (_client != null)
                ret = _client.GetNextLidarStateData();

            return ret;
        }
        #endregion IOZQuery 接口

        #endregion OzData

        #region ProcessMethed

        private void WorkingProcess()
        {
            Consumer.ConnectionState = ConnectionState.Connecting;
            // Connects to a fixed port; if Connect throws, the worker's catch traces it and the
            // outer loop tries again.
            OzLidarBasicInfo info = _client.Connect(Consumer.Address, 59386);

            OzLidar.Instance.Type = info.DevType;
            Consumer.DevID = info.DevID;
            Consumer.DevName = info.DevName;
            Consumer.FirmwareVersion = info.FirmwareVersion;
            Consumer.MaxShotCount = info.MaxShotCount;
            Consumer.AvaliableResolution = info.AvaliableResolution;
            Consumer.AvaliableFreq = info.AvaliableFreq;

            AcquisitionState state = _client.GetAcquisitionState();
            Consumer.AcquisitionState = state.State;
            Consumer.AcquisitionError = state.Error;
            Consumer.AcquisitionSetting = this._client.GetAcquisitionSetting();
            Consumer.ComputeParam = this._client.GetComputeParam();

            // Published only after all the reads above, so observers see Connected only once the
            // device info is in place.
            Consumer.ConnectionState = ConnectionState.Connected;

            while (Consumer.IsActived)
            {
                UpdateState();
                UpdateItemStatu();
                UpdateLaserStatus();

                // Sets the polling period, so the loop can take about 2 s to notice that IsActived
                // turned false, and Deactive waits through that delay.
                Thread.Sleep(2000);
            }
        }

        private void UpdateState()
        {
            AcquisitionState state = _client.GetAcquisitionState();

            // Must run before Consumer.AcquisitionState is overwritten below. The setting is
            // re-read only when the device moves to a new non-Idle state: Idle to Working fetches
            // it, Working to Idle does not.
            if (state.State != Consumer.AcquisitionState &&
               state.State != ItemStatu.Idle)
            {
                Consumer.AcquisitionSetting = _client.GetAcquisitionSetting();
            }

            Consumer.AcquisitionState = state.State;
            Consumer.AcquisitionError = state.Error;

            DeviceRunningParameter para = _client.GetRunningParameter();

            Consumer.AcquisitionProgress = para.AcqProgress;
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
            OzDeviceItemState[] states = _client.GetItemState();

            // Single throws unless exactly one entry has this ID, and that exception ends the
            // session through the worker's catch.
            Consumer.LaserStatu = states.Single(dev => dev.ID == DevItemStatuOfDCU.Laser).Statu;
            // The AD card has no entry of its own here; it mirrors the acquisition state that
            // UpdateState wrote just before, so this call must follow UpdateState.
            Consumer.ADCardStatu = Consumer.AcquisitionState;
            Consumer.GasSensorStatu = states.Single(dev => dev.ID == DevItemStatuOfDCU.GasSensor).Statu;
            Consumer.THSensorStatu = states.Single(dev => dev.ID == DevItemStatuOfDCU.THSensor).Statu;
            Consumer.WeatherSensorStatu = states.Single(dev => dev.ID == DevItemStatuOfDCU.WeatherSensor).Statu;
        }

        private void UpdateLaserStatus()
        {
            LaserStatuCollection col = _client.GetLaserStatus();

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


        #endregion ProcessMethed

        #region IDispose 成员

        /// <summary>
        /// Dispose only waits for and marks disconnection; it does not stop the worker, which still
        /// depends on Consumer.IsActived.
        /// </summary>
        public void Dispose()
        {
            Deactive();
        }

        #endregion IDispose 成员
    }
}
