/*
 * Provides the shared fixture for both test classes: one DeviceStandIn object served by two WCF
 * hosts on loopback. The device host is the one LANRemoter dials. The cloud host is given the same
 * device plus the fixed user and password. Tests call Reset to reseed the device, Connect to
 * attach OzLidar.Instance, WaitFor to poll for asynchronous results, and WriteIdFile to create the
 * ID file the cloud login reads. Parallelization is switched off for the assembly, so the ports,
 * the singleton and the ID file are used by one test at a time.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.Threading;
using AVORS.OzData;
using AVORS.OzDCUData;
using LidarStandIn;
using LidarWare.Tools;
using OzLidarRemoter.App;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OzLidarRemoter.Tests
{
    /// <summary>
    /// Hosts the lidar and cloud stand-ins on this machine for the whole run: the DCU on the port
    /// LANRemoter uses, the cloud on the Server setting's default.
    /// </summary>
    public class StandIns : IDisposable
    {
        public const string User = "ozuser";
        public const string Password = "ozpass1";
        public const int DevicePort = 59386;
        public const int CloudPort = 8733;

        /// <summary>
        /// One object for the whole run, served by both hosts, so a test's edits show up over LAN
        /// and cloud alike.
        /// </summary>
        public readonly DeviceStandIn Device = new DeviceStandIn();
        /// <summary>
        /// Not readonly, because the reconnect test aborts the device host and replaces it.
        /// </summary>
        public ServiceHost DeviceHost;
        public ServiceHost CloudHost;

        public StandIns()
        {
            DeviceHost = Hosts.StartDevice(Device, "127.0.0.1", DevicePort);
            CloudHost = Hosts.StartCloud(Device, User, Password, "127.0.0.1", CloudPort);
        }

        /// <summary>
        /// Gives the lidar a new identity and known readings, so each test starts from its own.
        /// </summary>
        public void Reset(string name)
        {
            // A fresh Guid per call gives each test its own DevID, and the name is what the cloud
            // connect looks up.
            Device.BasicInfo = new OzLidarBasicInfo()
            {
                DevID = Guid.NewGuid(),
                DevName = name,
                DevType = LaserType.LitronTriHigh,
                FirmwareVersion = "2.1",
                MaxShotCount = 1000000,
                AvaliableResolution = new float[] { 7.5f, 15f },
                AvaliableFreq = new float[] { 10f, 20f }
            };
            Device.AcquisitionState = new AcquisitionState() { State = ItemStatu.Idle };
            Device.AcquisitionSetting = new OZAcqSetting() { DetectMode = OzDetectMode.SCAN, AcqTime = 10 };
            // DevConsumption is held as 2500 here, and the tests expect OzLidar to show it as 2.5.
            Device.RunningParameter = new DeviceRunningParameter()
            {
                DevConsumption = 2500f,
                GasPressure = 101f,
                Location = new GeoLocation() { Longitude = 116.4, Latitude = 39.9 }
            };
            Device.ItemStates = new OzDeviceItemState[]
            {
                new OzDeviceItemState() { ID = DevItemStatuOfDCU.Laser, Statu = ItemStatu.Working },
                new OzDeviceItemState() { ID = DevItemStatuOfDCU.GasSensor, Statu = ItemStatu.Invalid },
                new OzDeviceItemState() { ID = DevItemStatuOfDCU.THSensor, Statu = ItemStatu.Ready },
                new OzDeviceItemState() { ID = DevItemStatuOfDCU.WeatherSensor, Statu = ItemStatu.Idle }
            };
            // The tests expect UserShotCount to reach the lidar as LaserShotCount.
            Device.LaserStatus = new LaserStatuCollection() { IsLaserOn = true, UserShotCount = 12345 };
            // The record lists are cleared in place rather than replaced.
            Device.RawDatas.Clear();
            Device.StateDatas.Clear();
        }

        public void Dispose()
        {
            // Deactivates the lidar first, so it stops connecting before the hosts are aborted.
            OzLidar.Instance.IsActived = false;
            CloudHost.Abort();
            DeviceHost.Abort();
        }

        public static bool WaitFor(Func<bool> condition)
        {
            // Polls every 50 ms for up to 20 seconds, about 400 checks. Returns true as soon as
            // the condition holds, or false once the deadline has passed with it still false.
            DateTime until = DateTime.Now.AddSeconds(20);
            while (!condition())
            {
                if (DateTime.Now > until)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>
        /// Connects OzLidar.Instance through the endpoint and waits for Connected.
        /// </summary>
        public static OzLidar Connect(IRemoterEndPoint endPoint)
        {
            OzLidar lidar = OzLidar.Instance;
            // The endpoint and loopback address are set before IsActived, so activation connects
            // through them.
            lidar.EndPoint = endPoint;
            lidar.Address = "127.0.0.1";
            lidar.IsActived = true;
            // Fails the calling test if Connected is not reached within WaitFor's 20 seconds.
            Assert.True(WaitFor(() => lidar.ConnectionState == ConnectionState.Connected));
            return lidar;
        }

        /// <summary>
        /// Writes the ID file as LoginSetupDlg does: the user, then the lengths, user, disk id and
        /// password DES-encrypted with the file's creation ticks.
        /// </summary>
        public static void WriteIdFile(string user, string diskID, string password)
        {
            // Keeps whole seconds only: TicksPerSecond is 10,000,000, so ticks ending in 1234567
            // lose those last seven digits. The key is then a whole-second time the file's
            // creation stamp can hold.
            DateTime created = DateTime.Now.AddDays(-1);
            created = new DateTime(created.Ticks - created.Ticks % System.TimeSpan.TicksPerSecond);
            // Each length becomes two hex digits. A 6-character user such as ozuser gives 06, and
            // the 7-character ozpass1 gives 07.
            string src = string.Format("{0:X2}{1:X2}{2:X2}{3}{4}{5}",
                user.Length, diskID.Length, password.Length, user, diskID, password);
            File.WriteAllLines("ozmxuser.id", new string[] { user, DESEncrypt.Encrypt(src, created.Ticks.ToString()) });
            // Creation and write times are set to the key's time after the write, since writing
            // stamps the current time.
            File.SetCreationTime("ozmxuser.id", created);
            File.SetLastWriteTime("ozmxuser.id", created);
        }
    }

    /// <summary>
    /// Binds the StandIns fixture to the collection both test classes name, so xUnit creates one
    /// instance for all of them and disposes it at the end.
    /// </summary>
    [CollectionDefinition("StandIns")]
    public class StandInsCollection : ICollectionFixture<StandIns>
    {
    }
}
