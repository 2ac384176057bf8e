// Stub: stands in for the AVORS.OzDCUData library (the records the lidar's DCU reports), called members only.
using System;
using AVORS.OzData;
using LidarWare.Tools;

namespace AVORS.OzDCUData
{
    public enum DevItemStatuOfDCU
    {
        Laser,
        GasSensor,
        THSensor,
        WeatherSensor
    }

    public class LidarStateData
    {
        public DateTime AcquiredAt { get; set; }
    }

    public class AcquisitionState
    {
        public ItemStatu State { get; set; }
        public int Error { get; set; }
    }

    public class DeviceRunningParameter
    {
        public int AcqProgress { get; set; }
        public float DevConsumption { get; set; }
        public float GasPressure { get; set; }
        public float DeviceTemperature { get; set; }
        public float DeviceHumidity { get; set; }
        public float Temperature { get; set; }
        public float Humidity { get; set; }
        public float Baro { get; set; }
        public float WindDirection { get; set; }
        public float WindSpeed { get; set; }
        public GeoLocation Location { get; set; }
    }

    public class OzDeviceItemState
    {
        public DevItemStatuOfDCU ID { get; set; }
        public ItemStatu Statu { get; set; }
    }

    public class LaserStatuCollection
    {
        public bool IsSystemOn { get; set; }
        public bool IsPumpOn { get; set; }
        public bool IsLaserOn { get; set; }
        public bool IsShutterOpen { get; set; }
        public bool IsWaterFlow { get; set; }
        public bool IsKeyOn { get; set; }
        public bool IsAutoPeaking { get; set; }
        public bool IsTracking { get; set; }
        public bool IntWaterFlow { get; set; }
        public bool IntWaterTemp { get; set; }
        public bool IntWaterLevel { get; set; }
        public bool IntShutter { get; set; }
        public int LaserState { get; set; }
        public int APMState { get; set; }
        public float LaserFreq { get; set; }
        public float Energy266 { get; set; }
        public float Energy289 { get; set; }
        public float Energy316 { get; set; }
        public float TempWater { get; set; }
        public float TempCrystal { get; set; }
        public ulong UserShotCount { get; set; }
    }

    /// <summary>
    /// A raw record as the DCU sends it.
    /// </summary>
    public class OzDataRawBin
    {
        public DateTime AcquiredAt { get; set; }
    }

    public static class OzDataRawBinExtensions
    {
        /// <summary>
        /// Null stays null, so a finished query reads as the end of the records.
        /// </summary>
        public static OzRawData ToOzRawData(this OzDataRawBin bin)
        {
            if (bin == null)
                return null;
            return new OzRawData() { AcquiredAt = bin.AcquiredAt };
        }
    }
}
