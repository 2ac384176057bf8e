// Stub: stands in for DynamicDataDisplay's ObservableDataSource (the charts' data source).
using System.Collections.ObjectModel;

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    public class ObservableDataSource<T>
    {
        private ObservableCollection<T> _collection = new ObservableCollection<T>();
        private int _suspended = 0;

        public ObservableCollection<T> Collection
        {
            get { return _collection; }
        }

        /// <summary>
        /// This stub only counts the calls and has no change event, whereas DynamicDataDisplay's
        /// source holds back its DataChanged notification between SuspendUpdate and ResumeUpdate.
        /// </summary>
        public void SuspendUpdate()
        {
            _suspended++;
        }

        public void ResumeUpdate()
        {
            if (_suspended > 0)
                _suspended--;
        }
    }
}
