// Stand-in: console entry that hosts a simulated lidar (DCU on 127.0.0.1:59386) and the cloud
// service (127.0.0.1:8733) so the remoter app can be run against them without hardware.
using System;
using System.ServiceModel;
using System.Threading;
using AVORS.OzData;

namespace LidarStandIn
{
    public static class Program
    {
        public const string Address = "127.0.0.1";
        public const int DevicePort = 59386;
        public const int CloudPort = 8733;

        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: LidarStandIn <cloud user> <cloud password>");
                return 1;
            }

            DeviceStandIn device = new DeviceStandIn();
            device.BasicInfo = new OzLidarBasicInfo()
            {
                DevID = Guid.NewGuid(),
                DevName = "OzLidar",
                DevType = LaserType.QSmartTriHigh,
                FirmwareVersion = "stand-in",
                MaxShotCount = 1000000000UL,
                AvaliableResolution = new float[] { 7.5f, 15f, 30f },
                AvaliableFreq = new float[] { 10f, 20f }
            };

            ServiceHost deviceHost = Hosts.StartDevice(device, Address, DevicePort);
            ServiceHost cloudHost = Hosts.StartCloud(device, args[0], args[1], Address, CloudPort);
            Console.WriteLine("Lidar DCU: " + Hosts.DeviceUrl(Address, DevicePort));
            Console.WriteLine("Cloud:     " + Hosts.CloudUrl(Address, CloudPort));
            Console.WriteLine("Press Enter to stop.");

            if (Console.ReadLine() == null)
                Thread.Sleep(Timeout.Infinite);

            cloudHost.Close();
            deviceHost.Close();
            return 0;
        }
    }
}
