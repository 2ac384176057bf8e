// Stub: stands in for the AVORS.OzDataLoader library. It keeps the records it is given and raises
// its loading events; the ozone inversion (LoadCaculatedDataAsync) is a plain stand-in.
using System;
using System.Collections.Generic;
using AVORS.OzData;
using AVORS.OzDCUData;
using LidarWare.Tools;

namespace AVORS.OzDataLoader
{
    public enum OzAlgrithms
    {
        Refraction
    }

    public class RawDataLoadedEventArgs : EventArgs
    {
        public OzRawData Data { get; set; }
    }

    public class LidarStateLoadedEventArgs : EventArgs
    {
        public LidarStateData State { get; set; }
    }

    public class DataLoader
    {
        private List<OzRawData> _rawDatas = new List<OzRawData>();
        private List<LidarStateData> _stateDatas = new List<LidarStateData>();

        public event EventHandler DownloadingDataBegin;
        public event EventHandler DownloadingDataEnd;
        public event EventHandler<RawDataLoadedEventArgs> RawDataLoaded;
        public event EventHandler<LidarStateLoadedEventArgs> LidarStateLoaded;

        public bool Dignostic { get; set; }
        public OzComputeParam ComputeParam { get; set; }
        public Guid DevID { get; set; }

        public void ClearData()
        {
            lock (this)
            {
                _rawDatas.Clear();
                _stateDatas.Clear();
            }
        }

        public void ClearDataBefore(DateTime time)
        {
            lock (this)
            {
                _rawDatas.RemoveAll(d => d.AcquiredAt < time);
                _stateDatas.RemoveAll(d => d.AcquiredAt < time);
            }
        }

        public void BeginLoadingRawData()
        {
            if (DownloadingDataBegin != null)
                DownloadingDataBegin(this, EventArgs.Empty);
        }

        public void EndLoadingRawData()
        {
            if (DownloadingDataEnd != null)
                DownloadingDataEnd(this, EventArgs.Empty);
        }

        public void AddRawData(OzRawData data)
        {
            lock (this)
                _rawDatas.Add(data);
            if (RawDataLoaded != null)
                RawDataLoaded(this, new RawDataLoadedEventArgs() { Data = data });
        }

        public void AddLidarStateData(LidarStateData state)
        {
            lock (this)
                _stateDatas.Add(state);
            if (LidarStateLoaded != null)
                LidarStateLoaded(this, new LidarStateLoadedEventArgs() { State = state });
        }

        /// <summary>
        /// Stand-in for the ozone inversion over the kept records: no served package computes it.
        /// </summary>
        public void LoadCaculatedDataAsync(OzAlgrithms algrithms, DateTimeRange range)
        {
        }
    }
}
