/*
 * Holds a source list and a selected list of SourceData key-value pairs for a data selection view,
 * each as an ObservableCollection. Each getter returns its backing field, and each setter replaces
 * it and raises PropertyChanged. Items added to or removed from either list notify through the
 * collection itself; moving an item between the lists is left to callers.
 */
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 数据列表界面的Model
    /// </summary>
    public class SelectDataModel : ObservableObject
    {
        /// <summary>
        /// The backing fields are public, so assigning them directly swaps the list without
        /// PropertyChanged; assign through SrcList or SelectedList to keep bindings current.
        /// </summary>
        public ObservableCollection<SourceData> _srcList = new ObservableCollection<SourceData>();

        public ObservableCollection<SourceData> _selectedList = new ObservableCollection<SourceData>();
        public ObservableCollection<SourceData> SrcList
        {
            get
            {
                return _srcList;
            }
            set
            {
                _srcList = value;
                RaisePropertyChanged(() => SrcList);
            }
        }

        public ObservableCollection<SourceData> SelectedList
        {
            get
            {
                return _selectedList;
            }
            set
            {
                _selectedList = value;
                RaisePropertyChanged(() => SelectedList);
            }
        }
    }
}
