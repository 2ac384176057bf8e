/*
 * Defines the operations a remote link to the lidar must provide: activation, starting and
 * stopping acquisition, crystal tuning, APM and upload of compute parameters. It also provides two
 * queries, each started with a BeginQuery call and then read item by item with a GetNext call. It
 * holds the OzLidar Consumer that implementations read settings from and write results into.
 */
using System;

namespace OzLidarRemoter.App
{
    public abstract class IRemoterEndPoint
    {
        private OzLidar _consumer;

        public abstract void ActivingAsync();

        public abstract void Deactive();

        public abstract void StartAcquisitionAsync(AVORS.OzData.OZAcqSetting setting);

        public abstract void StopAcquisitionAsync();

        /// <summary>
        /// 根据起止日期查询Lidar文件
        /// </summary>
        public abstract void BeginQueryData(DateTime dtFrom, DateTime dtTo, LidarWare.Tools.BoundType type);

        public abstract AVORS.OzData.OzRawData GetNextOzData();

        public abstract AVORS.OzData.OzRawData GetNextOzRawData(LidarWare.Tools.BoundType bound);

        /// <summary>
        /// 启动晶体温度扫描
        /// </summary>
        public abstract void StartTuningCrystal();

        /// <summary>
        /// 停止晶体温度扫描
        /// </summary>
        public abstract void AbortTuningCrystal();

        public abstract void BeginQueryStateData(DateTime dtFrom, DateTime dtTo, LidarWare.Tools.BoundType option);

        public abstract AVORS.OzDCUData.LidarStateData GetNextOzStateData();
        
        /// <summary>
        /// APM
        /// </summary>
        public abstract void DoAPM();

        /// <summary>
        /// 上传算法参数来替换当前所有的数据采集类型设置
        /// </summary>
        /// <param name="param">采集参数</param>
        public abstract bool UploadAlgrithmParams(AVORS.OzData.OzComputeParam param);

        public OzLidar Consumer
        {
            get
            {
                return _consumer;
            }
            set
            {
                // Assigning the instance already held is ignored, so OnConsumerChanged only sees
                // real changes; either of its arguments may be null.
                if (_consumer != value)
                {
                    OzLidar oldConsumer = _consumer;
                    _consumer = value;
                    OnConsumerChanged(oldConsumer, _consumer);
                }
            }
        }

        private void OnConsumerChanged(OzLidar oldConsumer, OzLidar newConsumer)
        {
            if (oldConsumer != null)
            {
            }

            if (newConsumer != null)
            {
            }
        }
    }
}
