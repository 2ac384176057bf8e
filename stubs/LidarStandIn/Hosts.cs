// Stand-in: opens WCF hosts for the simulated lidar's DCU service and the cloud service, with
// the same net.tcp bindings (no security) the client uses. Used by Main and by tests.
using System;
using System.ServiceModel;
using AVORS.OzDCUClient;
using OzMX.MXService;

namespace LidarStandIn
{
    public static class Hosts
    {
        /// <summary>
        /// Hosts the device at net.tcp://address:port/DCU. Close the returned host when done.
        /// </summary>
        public static ServiceHost StartDevice(DeviceStandIn device, string address, int port)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            binding.MaxReceivedMessageSize = Int32.MaxValue;
            ServiceHost host = new ServiceHost(device);
            host.AddServiceEndpoint(typeof(IDCUService), binding, DeviceUrl(address, port));
            Open(host);
            return host;
        }

        /// <summary>
        /// Hosts the cloud at net.tcp://address:port/OzDevRemoterService, serving the given device
        /// to the given user and password. Close the returned host when done.
        /// </summary>
        public static ServiceHost StartCloud(DeviceStandIn device, string user, string password, string address, int port)
        {
            CloudStandIn.Configure(device, user, password);
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            binding.ReaderQuotas = new System.Xml.XmlDictionaryReaderQuotas();
            binding.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
            binding.MaxReceivedMessageSize = Int32.MaxValue;
            ServiceHost host = new ServiceHost(typeof(CloudStandIn));
            host.AddServiceEndpoint(typeof(IOzDevRemoterService), binding, CloudUrl(address, port));
            Open(host);
            return host;
        }

        public static string DeviceUrl(string address, int port)
        {
            return string.Format("net.tcp://{0}:{1}/DCU", address, port);
        }

        public static string CloudUrl(string address, int port)
        {
            return string.Format("net.tcp://{0}:{1}/OzDevRemoterService", address, port);
        }

        private static void Open(ServiceHost host)
        {
            try
            {
                host.Open();
            }
            catch
            {
                host.Abort();
                throw;
            }
        }
    }
}
