/*
 * Drives the app's OzLidar singleton end to end against the lidar and cloud services that the
 * StandIns fixture hosts on loopback. Each test connects over LANRemoter or WANRemoter, acts on
 * the lidar, and polls with StandIns.WaitFor until the readings the fixture seeded show up.
 * OzLidar.Instance is one shared object, so the constructor reseeds the device as LidarA before
 * each test. Dispose deactivates the lidar and waits for the cloud state to go back to Idle.
 * Together these keep one test's connection from carrying into the next, and the shared collection
 * runs the tests one at a time.
 */
using System;
using System.IO;
using AVORS.MatrixAuth.Data;
using AVORS.OzData;
using AVORS.OzDCUData;
using LidarWare.Tools;
using OzLidarRemoter.App;
using OzMX;
using Xunit;

namespace OzLidarRemoter.Tests
{
    /// <summary>
    /// One test a job, through OzLidar.Instance as MainWindow joins it.
    /// </summary>
    [Collection("StandIns")]
    public class JobTests : IDisposable
    {
        private readonly StandIns _standIns;

        public JobTests(StandIns standIns)
        {
            _standIns = standIns;
            // xUnit builds a new JobTests for every test, so this reseeds the device with a fresh
            // DevID and the readings asserted below.
            _standIns.Reset("LidarA");
        }

        public void Dispose()
        {
            OzLidar.Instance.IsActived = false;
            // The next test then starts from an idle cloud state. The WaitFor result is not
            // checked, so a timeout here passes silently after 20 seconds.
            StandIns.WaitFor(() => OzLidar.Instance.CloudConnectingState == CloudConnectingStates.Idle);
        }

        [Fact]
        public void LanConnectShowsTheLidarAndItsLiveStatus()
        {
            // Set before connecting, so the first status read already reports Working.
            _standIns.Device.AcquisitionState.State = ItemStatu.Working;

            OzLidar lidar = StandIns.Connect(new LANRemoter());

            Assert.Equal("LidarA", lidar.DevName);
            Assert.Equal(LaserType.LitronTriHigh, lidar.Type);
            Assert.Equal("2.1", lidar.FirmwareVersion);
            // Reset stores DevConsumption as 2500 on the device, and the lidar is expected to show
            // 2.5. Readings arrive asynchronously, hence WaitFor rather than a direct assert.
            Assert.True(StandIns.WaitFor(() => lidar.DevConsumption == 2.5f));
            Assert.True(StandIns.WaitFor(() => lidar.LaserShotCount == 12345));
            // The item statuses match Reset's ItemStates one for one: Laser Working, GasSensor
            // Invalid, THSensor Ready, WeatherSensor Idle.
            Assert.Equal(ItemStatu.Working, lidar.LaserStatu);
            Assert.Equal(ItemStatu.Invalid, lidar.GasSensorStatu);
            Assert.Equal(ItemStatu.Ready, lidar.THSensorStatu);
            Assert.Equal(ItemStatu.Idle, lidar.WeatherSensorStatu);
            Assert.Equal(ItemStatu.Working, lidar.ADCardStatu);
            Assert.True(lidar.IsLaserOn);
            Assert.Equal(39.9, lidar.Location.Latitude);

            // Deactivating must drop the connection and turn the acquisition state to Unavaliable
            // at once, since both are asserted without waiting.
            lidar.IsActived = false;

            Assert.Equal(ConnectionState.Disconnected, lidar.ConnectionState);
            Assert.Equal(ItemStatu.Unavaliable, lidar.AcquisitionState);
        }

        [Fact]
        public void AcquisitionStartsWithTheCurrentSettingAndStops()
        {
            OzLidar lidar = StandIns.Connect(new LANRemoter());
            OZAcqSetting sent = null;
            // Subscribed before the setting is edited, so the change raised during the run is
            // captured.
            lidar.OZAcqSettingChanged += (s, e) => sent = e.NewSetting;

            lidar.AcquisitionSetting.DetectMode = OzDetectMode.POINT;
            lidar.AcquisitionSetting.AcqTime = 30;
            lidar.AcquisitionSetting.TotalAcqTime = 60;
            // The edits go to the lidar's local AcquisitionSetting, and StartAcquisition must send
            // them. The device's copy should then show AcqTime 30 and POINT instead of Reset's 10
            // and SCAN.
            lidar.StartAcquisition();

            Assert.Equal(30, _standIns.Device.AcquisitionSetting.AcqTime);
            Assert.Equal(OzDetectMode.POINT, _standIns.Device.AcquisitionSetting.DetectMode);
            Assert.True(StandIns.WaitFor(() => lidar.AcquisitionState == ItemStatu.Working));
            Assert.True(StandIns.WaitFor(() => sent != null));
            Assert.Equal(60, sent.TotalAcqTime);

            lidar.StopAcquisition();

            Assert.True(StandIns.WaitFor(() => lidar.AcquisitionState == ItemStatu.Idle));
        }

        [Fact]
        public void LidarCommandsReachTheLidar()
        {
            // Both flags start true on the device, so AbortTuningCrystal has something to clear.
            _standIns.Device.LaserStatus.IsAutoPeaking = true;
            _standIns.Device.LaserStatus.IsTracking = true;
            OzLidar lidar = StandIns.Connect(new LANRemoter());
            Assert.True(StandIns.WaitFor(() => lidar.IsAutoPeaking));

            lidar.AbortTuningCrystal();
            Assert.True(StandIns.WaitFor(() => !lidar.IsAutoPeaking && !lidar.IsTracking));
            lidar.StartTuningCrystal();
            Assert.True(StandIns.WaitFor(() => lidar.IsAutoPeaking));

            lidar.DoAPM();
            Assert.True(StandIns.WaitFor(() => lidar.APMState == 1));

            OzComputeParam before = _standIns.Device.ComputeParam;
            Assert.True(lidar.UploadAlgrithmParams(new OzComputeParam()));
            // Upload must report success and leave a different ComputeParam object on the device.
            // Only reference inequality is checked, not field values.
            Assert.NotSame(before, _standIns.Device.ComputeParam);
        }

        [Fact]
        public void LiveDataKeepsTheRecordsInsideTheWindow()
        {
            DateTime now = DateTime.Now;
            // Seeds records 30, 2 and 1 hours old. With TimeSpan 24 only the 2 and 1 hour ones
            // fall inside the window, so 2 of each kind are expected.
            foreach (int hours in new int[] { 30, 2, 1 })
            {
                _standIns.Device.RawDatas.Add(new OzDataRawBin() { AcquiredAt = now.AddHours(-hours) });
                _standIns.Device.StateDatas.Add(new LidarStateData() { AcquiredAt = now.AddHours(-hours) });
            }
            OzLidar lidar = OzLidar.Instance;
            lidar.TimeSpan = 24;
            int raw = 0, state = 0, passes = 0;
            // Handlers are attached before Connect, so the first download pass is counted.
            lidar.DataLoader.RawDataLoaded += (s, e) => raw++;
            lidar.DataLoader.LidarStateLoaded += (s, e) => state++;
            lidar.DataLoader.DownloadingDataEnd += (s, e) => passes++;

            StandIns.Connect(new LANRemoter());

            // passes counts DownloadingDataEnd; the first pass after connecting loads the two
            // in-window records of each kind.
            Assert.True(StandIns.WaitFor(() => passes == 1));
            Assert.Equal(2, lidar.RawDatas.Collection.Count);
            Assert.Equal(2, lidar.StateDatas.Collection.Count);
            Assert.Equal(2, raw);
            Assert.Equal(2, state);

            // The lidar is connected now and its polling can read this list at the same time, so
            // the add takes the device's SyncRoot. The earlier adds happen before Connect.
            lock (_standIns.Device.SyncRoot)
                _standIns.Device.RawDatas.Add(new OzDataRawBin() { AcquiredAt = DateTime.Now });

            // On the next pass raw reaches 3 while state stays at 2, so only the new raw record
            // raises RawDataLoaded and the two already loaded are not raised again.
            Assert.True(StandIns.WaitFor(() => passes == 2));
            Assert.Equal(3, lidar.RawDatas.Collection.Count);
            Assert.Equal(2, lidar.StateDatas.Collection.Count);
            Assert.Equal(3, raw);
        }

        [Fact]
        public void CloudLoginUsesTheStoredIdentity()
        {
            // The ID file is bound to this machine's disk id, so the same value CheckIDInfo
            // compares against is written.
            string diskID = HostInfoHelper.GetHardDiskID();
            StandIns.WriteIdFile(StandIns.User, diskID, StandIns.Password);
            // Points the proxy at the cloud host on loopback instead of its configured server.
            MXProxy proxy = new MXProxy() { ServiceURL = "127.0.0.1:" + StandIns.CloudPort };

            Assert.Equal(LoginResult.Success, proxy.Connect());
            // Logs out so the second Connect makes a fresh login with the rewritten password.
            proxy.Logout();

            StandIns.WriteIdFile(StandIns.User, diskID, "wrong");
            Assert.Equal(LoginResult.WrongPasswordorUserName, proxy.Connect());
        }

        [Fact]
        public void CloudConnectReachesTheNamedLidar()
        {
            StandIns.WriteIdFile(StandIns.User, HostInfoHelper.GetHardDiskID(), StandIns.Password);
            WANRemoter wan = new WANRemoter();
            OzLidar lidar = OzLidar.Instance;
            lidar.EndPoint = wan;
            // The WAN login must succeed before activation; it uses the ID file written above.
            Assert.Equal(Errors.Success, wan.Login());

            // The cloud host is given the same device object, so the name LidarA from Reset is
            // found and the readings match the LAN test's.
            lidar.CloudDevName = "LidarA";
            lidar.IsActived = true;

            Assert.True(StandIns.WaitFor(() => lidar.ConnectionState == ConnectionState.Connected
                && lidar.CloudConnectingState == CloudConnectingStates.Ok
                && lidar.GasSensorStatu == ItemStatu.Invalid && lidar.DevConsumption == 2.5f));
            Assert.Equal("LidarA", lidar.DevName);

            lidar.IsActived = false;
            // Activation is restarted only after the state is back to Idle, so the second attempt
            // begins from a fresh cloud connect.
            Assert.True(StandIns.WaitFor(() => lidar.CloudConnectingState == CloudConnectingStates.Idle));
            lidar.CloudDevName = "Nobody";
            lidar.IsActived = true;

            // An unknown device name ends in PMTDevNotExists, and the connection never reaches
            // Connected.
            Assert.True(StandIns.WaitFor(() => lidar.CloudConnectingState == CloudConnectingStates.PMTDevNotExists));
            Assert.NotEqual(ConnectionState.Connected, lidar.ConnectionState);
        }
    }
}
