// Stub: stands in for the AVORS.OzData library (the lidar's data and setting types), called members only.
using System;

namespace AVORS.OzData
{
    public enum LaserType
    {
        OzDAWNWindRaider,
        LitronTriHigh,
        QSmartTriHigh
    }

    public enum OzDetectMode
    {
        SINGLE_POINT,
        MULTIPLE_POINTS,
        LINE,
        SCAN,
        POINT,
        SCAN_POINT
    }

    public class OzRawData
    {
        public DateTime AcquiredAt { get; set; }
    }

    public class OZAcqSetting
    {
        public OzDetectMode DetectMode { get; set; }
        public int AcqTime { get; set; }
        public int TotalAcqTime { get; set; }
        public float Resolution { get; set; }
    }

    public class OzComputeParam
    {
        public OzComputeParam DeepClone()
        {
            return (OzComputeParam)MemberwiseClone();
        }
    }

    public class OzLidarBasicInfo
    {
        public LaserType DevType { get; set; }
        public Guid DevID { get; set; }
        public string DevName { get; set; }
        public string FirmwareVersion { get; set; }
        public ulong MaxShotCount { get; set; }
        public float[] AvaliableResolution { get; set; }
        public float[] AvaliableFreq { get; set; }
    }
}
