/*
 * Exposes a single DataPointListModel through DPModel and raises a change notification when it is
 * replaced; the constructor starts it with a newly created model and sets up nothing else.
 */
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace DebugHelper.Common.ViewModel
{
    public class DataPointListViewModel:ViewModelBase
    {
        private DataPointListModel _dataPointListModel;

        public DataPointListModel DPModel
        {
            get { return _dataPointListModel; }
            set { _dataPointListModel = value; RaisePropertyChanged(() => DPModel); }
        }

        public DataPointListViewModel()
        {
            DPModel = new DataPointListModel();
        }
    }
}
