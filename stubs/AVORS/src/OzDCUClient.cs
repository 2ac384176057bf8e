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
        // The app polls from its session thread while the UI and the data timer call too; one
        // call at a time, since Mono's net.tcp channel mixes up the replies of concurrent calls.
        private readonly object _sync = new object();

        /// <summary>
        /// Opens net.tcp://address:port/DCU and returns the lidar's basic information.
        /// </summary>
        public OzLidarBasicInfo Connect(string address, int port)
        {
            lock (_sync)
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

        private T Call<T>(Func<IDCUService, T> call)
        {
            lock (_sync)
                return call(_channel);
        }

        private void Call(Action<IDCUService> call)
        {
            lock (_sync)
                call(_channel);
        }

        public AcquisitionState GetAcquisitionState() { return Call(c => c.GetAcquisitionState()); }
        public OZAcqSetting GetAcquisitionSetting() { return Call(c => c.GetAcquisitionSetting()); }
        public OzComputeParam GetComputeParam() { return Call(c => c.GetComputeParam()); }
        public DeviceRunningParameter GetRunningParameter() { return Call(c => c.GetRunningParameter()); }
        public OzDeviceItemState[] GetItemState() { return Call(c => c.GetItemState()); }
        public LaserStatuCollection GetLaserStatus() { return Call(c => c.GetLaserStatus()); }
        public void StartAcquisition(OZAcqSetting setting) { Call(c => c.StartAcquisition(setting)); }
        public void StopAcquisition() { Call(c => c.StopAcquisition()); }
        public void BeginQueryRawData(DateTime dtFrom, DateTime dtTo, BoundType bound) { Call(c => c.BeginQueryRawData(dtFrom, dtTo, bound)); }
        public OzDataRawBin GetNextData() { return Call(c => c.GetNextData()); }
        public void BeginQueryLidarStateData(DateTime dtFrom, DateTime dtTo, BoundType bound) { Call(c => c.BeginQueryLidarStateData(dtFrom, dtTo, bound)); }
        public LidarStateData GetNextLidarStateData() { return Call(c => c.GetNextLidarStateData()); }
        public void StartTuningCrystal() { Call(c => c.StartTuningCrystal()); }
        public void AbortTuningCrystal() { Call(c => c.AbortTuningCrystal()); }
        public void StartAPM() { Call(c => c.StartAPM()); }
        public bool SetDefaultComputeParam(OzComputeParam param) { return Call(c => c.SetDefaultComputeParam(param)); }
    }
}
