// Stub: stands in for the LidarWare.Tools library's shared types, called members only.
using System;

namespace LidarWare.Tools
{
    public enum ItemStatu
    {
        Unavaliable,
        Idle,
        Ready,
        Invalid,
        Working,
        Initializing,
        Acquired
    }

    public enum BoundType
    {
        Upward,
        LowerBound
    }

    public class GeoLocation
    {
        public double Longitude { get; set; }
        public double Latitude { get; set; }
    }

    /// <summary>
    /// Contract type of the cloud service's GetSailings, which the project never calls.
    /// </summary>
    public class Sailing
    {
    }

    public class DateTimeRange
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}
