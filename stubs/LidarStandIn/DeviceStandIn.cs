// Stand-in: a simulated ozone lidar's DCU service (AVORS.OzDCUClient.IDCUService), the thing
// LANRemoter talks to over net.tcp://address:59386/DCU. It holds the state it was given and
// changes it only as the commands say; it invents no readings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using AVORS.OzData;
using AVORS.OzDCUClient;
using AVORS.OzDCUData;
using LidarWare.Tools;

namespace LidarStandIn
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class DeviceStandIn : IDCUService
    {
        /// <summary>
        /// Every operation locks this. A test changing the held objects or lists in place while
        /// a client is connected can lock it too.
        /// </summary>
        public readonly object SyncRoot = new object();

        private OzLidarBasicInfo _basicInfo;
        private AcquisitionState _acquisitionState;
        private OZAcqSetting _acquisitionSetting;
        private OzComputeParam _computeParam;
        private DeviceRunningParameter _runningParameter;
        private OzDeviceItemState[] _itemStates;
        private LaserStatuCollection _laserStatus;
        private List<OzDataRawBin> _rawDatas;
        private List<LidarStateData> _stateDatas;

        private Queue<OzDataRawBin> _rawQuery = new Queue<OzDataRawBin>();
        private Queue<LidarStateData> _stateQuery = new Queue<LidarStateData>();

        public DeviceStandIn()
        {
            _basicInfo = new OzLidarBasicInfo();
            _acquisitionState = new AcquisitionState() { State = ItemStatu.Idle };
            _acquisitionSetting = new OZAcqSetting();
            _computeParam = new OzComputeParam();
            _runningParameter = new DeviceRunningParameter();
            _itemStates = new OzDeviceItemState[]
            {
                new OzDeviceItemState() { ID = DevItemStatuOfDCU.Laser, Statu = ItemStatu.Idle },
                new OzDeviceItemState() { ID = DevItemStatuOfDCU.GasSensor, Statu = ItemStatu.Idle },
                new OzDeviceItemState() { ID = DevItemStatuOfDCU.THSensor, Statu = ItemStatu.Idle },
                new OzDeviceItemState() { ID = DevItemStatuOfDCU.WeatherSensor, Statu = ItemStatu.Idle }
            };
            _laserStatus = new LaserStatuCollection();
            _rawDatas = new List<OzDataRawBin>();
            _stateDatas = new List<LidarStateData>();
        }

        #region Held state

        public OzLidarBasicInfo BasicInfo
        {
            get { lock (SyncRoot) return _basicInfo; }
            set { lock (SyncRoot) _basicInfo = value; }
        }

        public AcquisitionState AcquisitionState
        {
            get { lock (SyncRoot) return _acquisitionState; }
            set { lock (SyncRoot) _acquisitionState = value; }
        }

        public OZAcqSetting AcquisitionSetting
        {
            get { lock (SyncRoot) return _acquisitionSetting; }
            set { lock (SyncRoot) _acquisitionSetting = value; }
        }

        public OzComputeParam ComputeParam
        {
            get { lock (SyncRoot) return _computeParam; }
            set { lock (SyncRoot) _computeParam = value; }
        }

        public DeviceRunningParameter RunningParameter
        {
            get { lock (SyncRoot) return _runningParameter; }
            set { lock (SyncRoot) _runningParameter = value; }
        }

        public OzDeviceItemState[] ItemStates
        {
            get { lock (SyncRoot) return _itemStates; }
            set { lock (SyncRoot) _itemStates = value; }
        }

        public LaserStatuCollection LaserStatus
        {
            get { lock (SyncRoot) return _laserStatus; }
            set { lock (SyncRoot) _laserStatus = value; }
        }

        public List<OzDataRawBin> RawDatas
        {
            get { lock (SyncRoot) return _rawDatas; }
            set { lock (SyncRoot) _rawDatas = value; }
        }

        public List<LidarStateData> StateDatas
        {
            get { lock (SyncRoot) return _stateDatas; }
            set { lock (SyncRoot) _stateDatas = value; }
        }

        #endregion Held state

        #region IDCUService

        public OzLidarBasicInfo GetBasicInfo() { return BasicInfo; }
        public AcquisitionState GetAcquisitionState() { return AcquisitionState; }
        public OZAcqSetting GetAcquisitionSetting() { return AcquisitionSetting; }
        public OzComputeParam GetComputeParam() { return ComputeParam; }
        public DeviceRunningParameter GetRunningParameter() { return RunningParameter; }
        public OzDeviceItemState[] GetItemState() { return ItemStates; }
        public LaserStatuCollection GetLaserStatus() { return LaserStatus; }

        public void StartAcquisition(OZAcqSetting setting)
        {
            lock (SyncRoot)
            {
                _acquisitionSetting = setting;
                _acquisitionState.State = ItemStatu.Working;
            }
        }

        public void StopAcquisition()
        {
            lock (SyncRoot)
                _acquisitionState.State = ItemStatu.Idle;
        }

        public void BeginQueryRawData(DateTime dtFrom, DateTime dtTo, BoundType bound)
        {
            lock (SyncRoot)
                _rawQuery = Select(_rawDatas, d => d.AcquiredAt, dtFrom, dtTo, bound);
        }

        public OzDataRawBin GetNextData()
        {
            lock (SyncRoot)
                return _rawQuery.Count > 0 ? _rawQuery.Dequeue() : null;
        }

        public void BeginQueryLidarStateData(DateTime dtFrom, DateTime dtTo, BoundType bound)
        {
            lock (SyncRoot)
                _stateQuery = Select(_stateDatas, d => d.AcquiredAt, dtFrom, dtTo, bound);
        }

        public LidarStateData GetNextLidarStateData()
        {
            lock (SyncRoot)
                return _stateQuery.Count > 0 ? _stateQuery.Dequeue() : null;
        }

        public void StartTuningCrystal()
        {
            lock (SyncRoot)
                _laserStatus.IsAutoPeaking = true;
        }

        public void AbortTuningCrystal()
        {
            lock (SyncRoot)
            {
                _laserStatus.IsAutoPeaking = false;
                _laserStatus.IsTracking = false;
            }
        }

        public void StartAPM()
        {
            lock (SyncRoot)
                _laserStatus.APMState = 1;
        }

        public bool SetDefaultComputeParam(OzComputeParam param)
        {
            lock (SyncRoot)
                _computeParam = param;
            return true;
        }

        #endregion IDCUService

        /// <summary>
        /// The records by time, oldest first. LowerBound: after dtFrom, up to and including dtTo.
        /// Upward: from dtFrom on.
        /// </summary>
        private static Queue<T> Select<T>(List<T> records, Func<T, DateTime> at, DateTime dtFrom, DateTime dtTo, BoundType bound)
        {
            return new Queue<T>(records
                .Where(d => bound == BoundType.LowerBound ? at(d) > dtFrom && at(d) <= dtTo : at(d) >= dtFrom)
                .OrderBy(at));
        }
    }
}
