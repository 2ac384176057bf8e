// Stub: stands in for AVORS.OzVisual's RunningParamDataView (the ozone and running-parameter charts).
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using AVORS.OzData;
using AVORS.OzDCUData;

namespace AVORS.OzVisual
{
    /// <summary>In place of the charts, shows how many raw and state records the bound sources hold.</summary>
    public class RunningParamDataView : IDataView
    {
        private readonly TextBlock _caption = new TextBlock();

        public RunningParamDataView()
        {
            RangeLimitation = 3000f;
            RangeAverageInterval = 15f;
            _caption.Margin = new Thickness(8);
            Content = _caption;
            UpdateCaption();
        }

        protected override void OnDataSourcesChanged(object oldSource, object newSource)
        {
            INotifyCollectionChanged oldColl = CollectionOf(oldSource);
            INotifyCollectionChanged newColl = CollectionOf(newSource);
            if (oldColl != null) oldColl.CollectionChanged -= OnCollectionChanged;
            if (newColl != null) newColl.CollectionChanged += OnCollectionChanged;
            UpdateCaption();
        }

        private static INotifyCollectionChanged CollectionOf(object source)
        {
            ObservableDataSource<OzRawData> raw = source as ObservableDataSource<OzRawData>;
            if (raw != null) return raw.Collection;
            ObservableDataSource<LidarStateData> state = source as ObservableDataSource<LidarStateData>;
            if (state != null) return state.Collection;
            return null;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Dispatcher.CheckAccess()) UpdateCaption();
            else Dispatcher.BeginInvoke(new Action(UpdateCaption));
        }

        private void UpdateCaption()
        {
            ObservableDataSource<OzRawData> raw = RawDatas as ObservableDataSource<OzRawData>;
            ObservableDataSource<LidarStateData> state = StateDatas as ObservableDataSource<LidarStateData>;
            _caption.Text = String.Format("运行参数数据视图：原始数据 {0} 条，设备状态 {1} 条",
                raw == null ? 0 : raw.Collection.Count, state == null ? 0 : state.Collection.Count);
        }
    }
}
