// Stub: stands in for the LidarWare.Tools library's helpers: DES text encryption, the machine's
// disk id, the WGS-84 to GCJ-02 offset, XML files and the map tile cache folder.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace LidarWare.Tools
{
    public static class DESEncrypt
    {
        /// <summary>
        /// Key and IV are the key string's first eight bytes, padded with zeros.
        /// </summary>
        private static byte[] KeyBytes(string key)
        {
            byte[] bytes = new byte[8];
            byte[] src = Encoding.UTF8.GetBytes(key ?? "");
            Array.Copy(src, bytes, Math.Min(8, src.Length));
            return bytes;
        }

        public static string Encrypt(string text, string key)
        {
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            {
                byte[] k = KeyBytes(key);
                byte[] src = Encoding.UTF8.GetBytes(text);
                byte[] data = des.CreateEncryptor(k, k).TransformFinalBlock(src, 0, src.Length);
                return Convert.ToBase64String(data);
            }
        }

        /// <summary>
        /// Returns "" for text that does not decrypt with this key.
        /// </summary>
        public static string Decrypt(string text, string key)
        {
            try
            {
                using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
                {
                    byte[] k = KeyBytes(key);
                    byte[] src = Convert.FromBase64String(text);
                    byte[] data = des.CreateDecryptor(k, k).TransformFinalBlock(src, 0, src.Length);
                    return Encoding.UTF8.GetString(data);
                }
            }
            catch (Exception)
            {
                return "";
            }
        }
    }

    public static class HostInfoHelper
    {
        /// <summary>
        /// The first disk's serial on Windows, /etc/machine-id elsewhere; "" when neither can be read.
        /// </summary>
        public static string GetHardDiskID()
        {
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                    return GetWindowsDiskID();
                if (File.Exists("/etc/machine-id"))
                    return File.ReadAllText("/etc/machine-id").Trim();
            }
            catch (Exception)
            {
            }
            return "";
        }

        private static string GetWindowsDiskID()
        {
            using (var searcher = new System.Management.ManagementObjectSearcher("SELECT SerialNumber FROM Win32_PhysicalMedia"))
            {
                foreach (System.Management.ManagementObject disk in searcher.Get())
                {
                    if (disk["SerialNumber"] != null)
                        return disk["SerialNumber"].ToString().Trim();
                }
            }
            return "";
        }
    }

    public static class GPSToMars
    {
        private const double A = 6378245.0;
        private const double EE = 0.00669342162296594323;

        /// <summary>
        /// WGS-84 to GCJ-02. Points outside China are returned unshifted.
        /// </summary>
        public static GeoLocation ToMars(GeoLocation wgs)
        {
            double lon = wgs.Longitude, lat = wgs.Latitude;
            if (lon < 72.004 || lon > 137.8347 || lat < 0.8293 || lat > 55.8271)
                return new GeoLocation() { Longitude = lon, Latitude = lat };
            double dLat = TransformLat(lon - 105.0, lat - 35.0);
            double dLon = TransformLon(lon - 105.0, lat - 35.0);
            double radLat = lat / 180.0 * Math.PI;
            double magic = Math.Sin(radLat);
            magic = 1 - EE * magic * magic;
            double sqrtMagic = Math.Sqrt(magic);
            dLat = (dLat * 180.0) / ((A * (1 - EE)) / (magic * sqrtMagic) * Math.PI);
            dLon = (dLon * 180.0) / (A / sqrtMagic * Math.Cos(radLat) * Math.PI);
            return new GeoLocation() { Longitude = lon + dLon, Latitude = lat + dLat };
        }

        private static double TransformLat(double x, double y)
        {
            double ret = -100.0 + 2.0 * x + 3.0 * y + 0.2 * y * y + 0.1 * x * y + 0.2 * Math.Sqrt(Math.Abs(x));
            ret += (20.0 * Math.Sin(6.0 * x * Math.PI) + 20.0 * Math.Sin(2.0 * x * Math.PI)) * 2.0 / 3.0;
            ret += (20.0 * Math.Sin(y * Math.PI) + 40.0 * Math.Sin(y / 3.0 * Math.PI)) * 2.0 / 3.0;
            ret += (160.0 * Math.Sin(y / 12.0 * Math.PI) + 320 * Math.Sin(y * Math.PI / 30.0)) * 2.0 / 3.0;
            return ret;
        }

        private static double TransformLon(double x, double y)
        {
            double ret = 300.0 + x + 2.0 * y + 0.1 * x * x + 0.1 * x * y + 0.1 * Math.Sqrt(Math.Abs(x));
            ret += (20.0 * Math.Sin(6.0 * x * Math.PI) + 20.0 * Math.Sin(2.0 * x * Math.PI)) * 2.0 / 3.0;
            ret += (20.0 * Math.Sin(x * Math.PI) + 40.0 * Math.Sin(x / 3.0 * Math.PI)) * 2.0 / 3.0;
            ret += (150.0 * Math.Sin(x / 12.0 * Math.PI) + 300.0 * Math.Sin(x / 30.0 * Math.PI)) * 2.0 / 3.0;
            return ret;
        }
    }

    public static class Serializer
    {
        public static T FromXMLFile<T>(string path)
        {
            using (FileStream stream = File.OpenRead(path))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }
    }

    public static class TileRequest
    {
        /// <summary>
        /// Creates the local map tile cache folder beside the program.
        /// </summary>
        public static void CheckTileLocalPath()
        {
            Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tiles"));
        }
    }
}
