// Stub: stands in for the AVORS.OzDCUClient library, the client of the lidar's DCU service.
// DCUProxy is a WCF net.tcp client of the IDCUService contract below.
using System;
using System.ServiceModel;
using AVORS.OzData;
using AVORS.OzDCUData;
using LidarWare.Tools;

namespace AVORS.OzDCUClient
{
    [ServiceContract]
    public interface IDCUService
    {
        [OperationContract]
        OzLidarBasicInfo GetBasicInfo();
        [OperationContract]
        AcquisitionState GetAcquisitionState();
        [OperationContract]
        OZAcqSetting GetAcquisitionSetting();
        [OperationContract]
        OzComputeParam GetComputeParam();
        [OperationContract]
        DeviceRunningParameter GetRunningParameter();
        [OperationContract]
        OzDeviceItemState[] GetItemState();
        [OperationContract]
        LaserStatuCollection GetLaserStatus();
        [OperationContract]
        void StartAcquisition(OZAcqSetting setting);
        [OperationContract]
        void StopAcquisition();
        [OperationContract]
        void BeginQueryRawData(DateTime dtFrom, DateTime dtTo, BoundType bound);
        [OperationContract]
        OzDataRawBin GetNextData();
        [OperationContract]
        void BeginQueryLidarStateData(DateTime dtFrom, DateTime dtTo, BoundType bound);
        [OperationContract]
        LidarStateData GetNextLidarStateData();
        [OperationContract]
        void StartTuningCrystal();
        [OperationContract]
        void AbortTuningCrystal();
        [OperationContract]
        void StartAPM();
        [OperationContract]
        bool SetDefaultComputeParam(OzComputeParam param);
    }

    public class DCUProxy
    {
        private ChannelFactory<IDCUService> _factory;
        private IDCUService _channel;

        /// <summary>
        /// Opens net.tcp://address:port/DCU and returns the lidar's basic information.
        /// </summary>
        public OzLidarBasicInfo Connect(string address, int port)
        {
            Close();
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            binding.MaxReceivedMessageSize = Int32.MaxValue;
            binding.OpenTimeout = TimeSpan.FromSeconds(10);
            binding.SendTimeout = TimeSpan.FromSeconds(10);
            _factory = new ChannelFactory<IDCUService>(binding,
                new EndpointAddress(string.Format("net.tcp://{0}:{1}/DCU", address, port)));
            _channel = _factory.CreateChannel();
            return _channel.GetBasicInfo();
        }

        private void Close()
        {
            if (_factory == null)
                return;
            try
            {
                ((IClientChannel)_channel).Abort();
                _factory.Abort();
            }
            catch
            {
            }
            _factory = null;
            _channel = null;
        }

        public AcquisitionState GetAcquisitionState() { return _channel.GetAcquisitionState(); }
        public OZAcqSetting GetAcquisitionSetting() { return _channel.GetAcquisitionSetting(); }
        public OzComputeParam GetComputeParam() { return _channel.GetComputeParam(); }
        public DeviceRunningParameter GetRunningParameter() { return _channel.GetRunningParameter(); }
        public OzDeviceItemState[] GetItemState() { return _channel.GetItemState(); }
        public LaserStatuCollection GetLaserStatus() { return _channel.GetLaserStatus(); }
        public void StartAcquisition(OZAcqSetting setting) { _channel.StartAcquisition(setting); }
        public void StopAcquisition() { _channel.StopAcquisition(); }
        public void BeginQueryRawData(DateTime dtFrom, DateTime dtTo, BoundType bound) { _channel.BeginQueryRawData(dtFrom, dtTo, bound); }
        public OzDataRawBin GetNextData() { return _channel.GetNextData(); }
        public void BeginQueryLidarStateData(DateTime dtFrom, DateTime dtTo, BoundType bound) { _channel.BeginQueryLidarStateData(dtFrom, dtTo, bound); }
        public LidarStateData GetNextLidarStateData() { return _channel.GetNextLidarStateData(); }
        public void StartTuningCrystal() { _channel.StartTuningCrystal(); }
        public void AbortTuningCrystal() { _channel.AbortTuningCrystal(); }
        public void StartAPM() { _channel.StartAPM(); }
        public bool SetDefaultComputeParam(OzComputeParam param) { return _channel.SetDefaultComputeParam(param); }
    }
}
