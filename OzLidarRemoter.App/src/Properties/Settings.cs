/*
 * Holds per-user settings through .NET's ApplicationSettingsBase. Each property reads and writes
 * the settings store under its own name and casts the result to its declared type. Until a saved
 * value exists, a property starts from the string default in its attribute. Changes last beyond
 * the session only once Save is called on the instance.
 */
using System.Configuration;

namespace OzLidarRemoter.App.Properties
{
    /// <summary>
    /// 程序的用户设置
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the one shared instance so the UI thread and the background session
        /// thread, which reads Server when it connects, can both use it.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Default attribute strings are converted to the property type, so "24" becomes the double
        /// 24 and "False" becomes the bool false.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("24")]
        public double TimeSpan
        {
            get { return (double)this["TimeSpan"]; }
            set { this["TimeSpan"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Dignostic
        {
            get { return (bool)this["Dignostic"]; }
            set { this["Dignostic"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("臭氧激光雷达远程控制")]
        public string WindowTitle
        {
            get { return (string)this["WindowTitle"]; }
            set { this["WindowTitle"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("臭氧激光雷达远程控制")]
        public string ApplicationName
        {
            get { return (string)this["ApplicationName"]; }
            set { this["ApplicationName"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public string Duration
        {
            get { return (string)this["Duration"]; }
            set { this["Duration"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("127.0.0.1")]
        public string DevURL
        {
            get { return (string)this["DevURL"]; }
            set { this["DevURL"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("127.0.0.1")]
        public string TerminalAddress
        {
            get { return (string)this["TerminalAddress"]; }
            set { this["TerminalAddress"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string OZName
        {
            get { return (string)this["OZName"]; }
            set { this["OZName"] = value; }
        }

        /// <summary>
        /// WANRemoter copies this value into the proxy's ServiceURL on every connect attempt, so an
        /// edit takes effect at the next login. Host and port travel together in one string.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("127.0.0.1:8733")]
        public string Server
        {
            get { return (string)this["Server"]; }
            set { this["Server"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool EnableSyncParams
        {
            get { return (bool)this["EnableSyncParams"]; }
            set { this["EnableSyncParams"] = value; }
        }
    }
}
