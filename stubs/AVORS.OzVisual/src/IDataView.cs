// Stub: stands in for AVORS.OzVisual's IDataView (the base class of the lidar data chart views).
using System;
using System.Windows;
using System.Windows.Controls;
using AVORS.OzDataLoader;

namespace AVORS.OzVisual
{
    public class SelectedAlgrithmsChangedEventArgs : EventArgs
    {
        public OzAlgrithms SelectedValue { get; set; }
    }

    /// <summary>Base of the data views: the bindable display options and the data sources shown.</summary>
    public abstract class IDataView : UserControl
    {
        /// <summary>Holds an ObservableDataSource&lt;OzRawData&gt;.</summary>
        public static readonly DependencyProperty RawDatasProperty =
            DependencyProperty.Register("RawDatas", typeof(object), typeof(IDataView),
                new PropertyMetadata(null, OnDataSourceChanged));

        /// <summary>Holds an ObservableDataSource&lt;LidarStateData&gt;.</summary>
        public static readonly DependencyProperty StateDatasProperty =
            DependencyProperty.Register("StateDatas", typeof(object), typeof(IDataView),
                new PropertyMetadata(null, OnDataSourceChanged));

        public static readonly DependencyProperty EnableRangeLimitProperty =
            DependencyProperty.Register("EnableRangeLimit", typeof(bool?), typeof(IDataView), new PropertyMetadata(false));

        public static readonly DependencyProperty SelectedAverageTypeProperty =
            DependencyProperty.Register("SelectedAverageType", typeof(object), typeof(IDataView), new PropertyMetadata(null));

        public static readonly DependencyProperty UseRangeAverageProperty =
            DependencyProperty.Register("UseRangeAverage", typeof(bool?), typeof(IDataView), new PropertyMetadata(false));

        public static readonly DependencyProperty IsCorrectOzProperty =
            DependencyProperty.Register("IsCorrectOz", typeof(bool?), typeof(IDataView), new PropertyMetadata(false));

        public static readonly DependencyProperty OzUnitProperty =
            DependencyProperty.Register("OzUnit", typeof(object), typeof(IDataView), new PropertyMetadata(null));

        private OzAlgrithms _selectedAlgrithms;

        public event EventHandler<SelectedAlgrithmsChangedEventArgs> SelectedAlgrithmsChanged;

        public bool Dignostic { get; set; }
        public DataLoader DataLoader { get; set; }
        public virtual float RangeLimitation { get; set; }
        public virtual float RangeAverageInterval { get; set; }

        /// <summary>Setting a different value raises SelectedAlgrithmsChanged.</summary>
        public OzAlgrithms SelectedAlgrithms
        {
            get { return _selectedAlgrithms; }
            set
            {
                if (_selectedAlgrithms == value) return;
                _selectedAlgrithms = value;
                if (SelectedAlgrithmsChanged != null)
                    SelectedAlgrithmsChanged(this, new SelectedAlgrithmsChangedEventArgs() { SelectedValue = value });
            }
        }

        public object RawDatas
        {
            get { return GetValue(RawDatasProperty); }
            set { SetValue(RawDatasProperty, value); }
        }

        public object StateDatas
        {
            get { return GetValue(StateDatasProperty); }
            set { SetValue(StateDatasProperty, value); }
        }

        /// <summary>Called when RawDatas or StateDatas is replaced.</summary>
        protected virtual void OnDataSourcesChanged(object oldSource, object newSource)
        {
        }

        private static void OnDataSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((IDataView)d).OnDataSourcesChanged(e.OldValue, e.NewValue);
        }
    }
}
