/*
 * Defines the app's two status vocabularies, one for the link to the lidar and one for progress in
 * reaching a lidar through the cloud, plus old/new value pairs for connection, acquisition,
 * acquisition-setting and cloud-state change events.
 */
using System;
using AVORS.OzData;
using LidarWare.Tools;

namespace OzLidarRemoter.App
{
    /// <summary>
    /// 与雷达的连接状态
    /// </summary>
    public enum ConnectionState
    {
        Disconnected,
        Connecting,
        Connected,
        Disconnecting,
        ConnectionLost
    }

    /// <summary>
    /// 访问云端雷达的状态
    /// </summary>
    public enum CloudConnectingStates
    {
        Idle,
        Connecting,
        Ok,
        AccessDenied,
        /// <summary>
        /// WANRemoter sets this when a login attempt returns Timeout, and sets AccessDenied for any
        /// other failed login.
        /// </summary>
        ServerNotReachable,
        /// <summary>
        /// WANRemoter sets this when the cloud answers the device lookup with null.
        /// </summary>
        PMTDevNotExists
    }

    public class ConnectionStateChangedEventArgs : EventArgs
    {
        public ConnectionState OldState { get; set; }
        public ConnectionState NewState { get; set; }
    }

    public class AcquisitionStateChangedEventArgs : EventArgs
    {
        public ItemStatu OldState { get; set; }
        public ItemStatu NewState { get; set; }
    }

    public class OZAcqSettingChangedEventArgs : EventArgs
    {
        public OZAcqSetting OldSetting { get; set; }
        public OZAcqSetting NewSetting { get; set; }
    }

    public class CloudConnectionStateChangedEventArgs : EventArgs
    {
        public CloudConnectingStates OldState { get; set; }
        public CloudConnectingStates NewState { get; set; }
    }
}
