/*
 * Checks the smaller rules the job tests depend on. These are how MXProxy validates the stored ID
 * file and reports an unreachable server, how OzLidar guards and reacts to its own properties, and
 * that LANRemoter recovers when the device host goes away. It shares the StandIns fixture and the
 * OzLidar singleton with JobTests. The device is reseeded as LidarB for each test, and the lidar
 * is deactivated afterwards.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using AVORS.OzData;
using AVORS.OzDCUData;
using LidarStandIn;
using LidarWare.Tools;
using OzLidarRemoter.App;
using OzMX;
using Xunit;

namespace OzLidarRemoter.Tests
{
    /// <summary>
    /// The rules the jobs rest on: the stored login, OzLidar's own state rules, reconnecting.
    /// </summary>
    [Collection("StandIns")]
    public class RuleTests : IDisposable
    {
        private readonly StandIns _standIns;

        public RuleTests(StandIns standIns)
        {
            _standIns = standIns;
            _standIns.Reset("LidarB");
        }

        public void Dispose()
        {
            OzLidar.Instance.IsActived = false;
        }

        [Fact]
        public void CheckIDInfoRefusesMissingForeignAndMovedIdentities()
        {
            string diskID = HostInfoHelper.GetHardDiskID();
            // An empty disk id would make the later disk checks meaningless, so it is ruled out
            // first.
            Assert.False(string.IsNullOrEmpty(diskID));
            MXProxy proxy = new MXProxy();

            StandIns.WriteIdFile("ozuser", diskID, "secret");
            // A file written for this user and this disk passes, and UserName is taken from the
            // file's first line.
            Assert.True(proxy.CheckIDInfo());
            Assert.Equal("ozuser", proxy.UserName);

            File.Delete("ozmxuser.id");
            Assert.False(proxy.CheckIDInfo());

            StandIns.WriteIdFile("ozuser", diskID, "secret");
            string[] lines = File.ReadAllLines("ozmxuser.id");
            DateTime created = File.GetLastWriteTime("ozmxuser.id");
            // Replaces only the plain user line and puts the write time back, keeping the
            // encrypted line. The refusal then comes from the user no longer matching.
            File.WriteAllLines("ozmxuser.id", new string[] { "other", lines[1] });
            File.SetLastWriteTime("ozmxuser.id", created);
            Assert.False(proxy.CheckIDInfo());

            // A disk id that differs from this machine's, here with X appended, is refused.
            StandIns.WriteIdFile("ozuser", diskID + "X", "secret");
            Assert.False(proxy.CheckIDInfo());
        }

        [Fact]
        public void ConnectWithNoServerTimesOut()
        {
            // Binding port 0 lets the system choose a free port, and stopping the listener leaves
            // nothing listening on it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            StandIns.WriteIdFile("ozuser", HostInfoHelper.GetHardDiskID(), "secret");

            MXProxy proxy = new MXProxy() { ServiceURL = "127.0.0.1:" + port };

            // With no server on the port, the proxy is expected to report Timeout rather than
            // another failure.
            Assert.Equal(LoginResult.Timeout, proxy.Connect());
        }

        [Fact]
        public void TimeSpanKeepsItsValueForZeroOrLess()
        {
            OzLidar lidar = OzLidar.Instance;
            lidar.TimeSpan = 5;
            lidar.TimeSpan = 0;
            lidar.TimeSpan = -1;
            Assert.Equal(5, lidar.TimeSpan);
            // Puts back 24, because OzLidar.Instance keeps the value for the tests that follow.
            lidar.TimeSpan = 24;
        }

        [Fact]
        public void NewDevIDClearsTheChartSources()
        {
            OzLidar lidar = OzLidar.Instance;
            lidar.RawDatas.Collection.Add(new OzRawData());
            lidar.StateDatas.Collection.Add(new LidarStateData());

            // Any new DevID empties both chart collections, and Guid.NewGuid gives a value
            // different from the current one.
            lidar.DevID = Guid.NewGuid();

            Assert.Empty(lidar.RawDatas.Collection);
            Assert.Empty(lidar.StateDatas.Collection);
        }

        [Fact]
        public void NullAcquisitionSettingRaisesNoSettingChange()
        {
            OzLidar lidar = OzLidar.Instance;
            int raised = 0;
            EventHandler<OZAcqSettingChangedEventArgs> handler = (s, e) => raised++;
            lidar.OZAcqSettingChanged += handler;

            // Assigning null must not raise the event; the next non-null assignment raises it
            // exactly once.
            lidar.AcquisitionSetting = null;
            Assert.Equal(0, raised);
            lidar.AcquisitionSetting = new OZAcqSetting();
            Assert.Equal(1, raised);

            // The singleton outlives this test, so the handler is removed to stop it counting
            // later changes.
            lidar.OZAcqSettingChanged -= handler;
        }

        [Fact]
        public void LostOrEndedConnectionMakesTheAcquisitionUnavaliable()
        {
            OzLidar lidar = OzLidar.Instance;
            foreach (ConnectionState end in new ConnectionState[] { ConnectionState.ConnectionLost, ConnectionState.Disconnected })
            {
                // Each pass starts from Connecting with a Working acquisition, so the drop to
                // Unavaliable can come only from the end state set next.
                lidar.ConnectionState = ConnectionState.Connecting;
                lidar.AcquisitionState = ItemStatu.Working;

                lidar.ConnectionState = end;

                Assert.Equal(ItemStatu.Unavaliable, lidar.AcquisitionState);
            }
        }

        [Fact]
        public void LanRemoterReconnectsAfterTheLidarDrops()
        {
            OzLidar lidar = StandIns.Connect(new LANRemoter());
            Assert.True(StandIns.WaitFor(() => lidar.DevConsumption == 2.5f));

            // Abort closes the device host at once, without a graceful close.
            _standIns.DeviceHost.Abort();

            // While the host is gone, DevConsumption reads NaN and the laser status falls back to
            // Unavaliable.
            Assert.True(StandIns.WaitFor(() => float.IsNaN(lidar.DevConsumption)
                && lidar.ConnectionState != ConnectionState.Connected));
            Assert.Equal(ItemStatu.Unavaliable, lidar.LaserStatu);

            // Restarts a host on the same port for the same Device object. The lidar is still
            // active and must reconnect by itself.
            _standIns.DeviceHost = Hosts.StartDevice(_standIns.Device, "127.0.0.1", StandIns.DevicePort);

            Assert.True(StandIns.WaitFor(() => lidar.ConnectionState == ConnectionState.Connected));
            Assert.True(StandIns.WaitFor(() => lidar.DevConsumption == 2.5f));

            // Mono's net.tcp listener can stop accepting if a client connects while it opens:
            // reopen the host the other tests use with no client trying.
            lidar.IsActived = false;
            _standIns.DeviceHost.Abort();
            _standIns.DeviceHost = Hosts.StartDevice(_standIns.Device, "127.0.0.1", StandIns.DevicePort);
        }
    }
}
