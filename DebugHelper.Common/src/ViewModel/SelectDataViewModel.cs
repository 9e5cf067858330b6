/*
 * Lets the user pick which weather data fields are reported, keeping the picks in a
 * SelectDataModel and broadcasting them on MessengerCmd.ReportSelectedInfo. The constructor loads
 * the available fields from a JSON file under the application directory and pre-selects temp and
 * pm25. Selection commands record what is highlighted in either list. Add, Delete and the
 * double-click commands change SelectedList from those records and broadcast the result.
 * SendInitData publishes the current selection without changing it.
 */
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace DebugHelper.Common.ViewModel
{
    public class SelectDataViewModel : ViewModelBase
    {
        private SelectDataModel _selectDataModel;
        public SelectDataModel SelectDataModel
        {
            get
            {
                return _selectDataModel;
            }
            set
            {
                _selectDataModel = value;
                RaisePropertyChanged(() => SelectDataModel);
            }
        }

        private List<SourceData> srcSelectList = new List<SourceData>();
        private List<SourceData> destSelectList = new List<SourceData>();
        #region 构造
        public SelectDataViewModel()
        {
            _selectDataModel = new SelectDataModel();
            // The path is built from the application base directory, not the working directory; a
            // missing file leaves SrcList empty.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConfData\\Weather.json");
            if (File.Exists(path))
            {
                SelectDataJsonModel sourceDataList = Function.JsonDiserialData<SelectDataJsonModel>(path);
                // A null result or an empty Data list adds nothing.
                if (sourceDataList != null && sourceDataList.Data.Count > 0)
                {
                    sourceDataList.Data.ForEach(p => { _selectDataModel.SrcList.Add(p); });
                }
            }
            // Temp and pm25 are pre-selected with Value set to the string 0, whether or not the
            // JSON file lists them.
            SourceData selectedDataTemp = new SourceData
            {
                Key = "temp",
                Value = "0"
            };

            SourceData selectedDataPm25 = new SourceData
            {
                Key = "pm25",
                Value = "0"
            };
            _selectDataModel.SelectedList.Add(selectedDataTemp);
            _selectDataModel.SelectedList.Add(selectedDataPm25);//默认值
        }
        #endregion

        /// <summary>
        /// 发送初始数据
        /// </summary>
        public void SendInitData()
        {
            // Sends a new List copy of the selection, so receivers cannot add to or remove from
            // SelectedList through it.
            Messenger.Default.Send(_selectDataModel.SelectedList.Cast<SourceData>().ToList(), MessengerCmd.ReportSelectedInfo);
        }
        #region 按钮操作
        private RelayCommand _addCommand;
        private RelayCommand _delCommand;


        /// <summary>
        /// 添加数据
        /// </summary>
        public RelayCommand AddCommand
        {
            get
            {
                return _addCommand ?? new RelayCommand(AddData);
            }
            set
            {
                _addCommand = value;
            }
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        public RelayCommand DelCommand
        {
            get
            {
                return _delCommand ?? new RelayCommand(DeleteData);
            }
            set
            {
                _delCommand = value;
            }
        }

        private RelayCommand<IList> _allSelectionChangeCommand;
        public RelayCommand<IList> AllSelectionChangeCommand
        {
            get
            {
                return _allSelectionChangeCommand ?? new RelayCommand<IList>(AllSelectionChanged);
            }
            set
            {
                _allSelectionChangeCommand = value;
            }
        }


        private RelayCommand<IList> _selectionChanged;
        public RelayCommand<IList> SelectionChangeCommand
        {
            get
            {
                return _selectionChanged ?? new RelayCommand<IList>(SelectionChanged);
            }
            set
            {
                _selectionChanged = value;
            }
        }

        //双击
        private RelayCommand<IList> _allMouseDoubleClickCommand;
        public RelayCommand<IList> AllMouseDoubleClickCommand
        {
            get
            {
                return _allMouseDoubleClickCommand ?? new RelayCommand<IList>(AllMouseDoubleClick);
            }
            set
            {
                _allMouseDoubleClickCommand = value;
            }
        }
        private RelayCommand<IList> _selectionMouseDoubleClickCommand;
        public RelayCommand<IList> SelectionMouseDoubleClickCommand
        {
            get
            {
                return _selectionMouseDoubleClickCommand ?? new RelayCommand<IList>(SelectionMouseDoubleClick);
            }
            set
            {
                _selectionMouseDoubleClickCommand = value;
            }
        }

        private void AddData()
        {
            srcSelectList.ForEach(p =>
             {
                 // Duplicates are judged by Key, not by object. For example, a JSON item with Key
                 // temp is skipped because the default temp entry already exists, even though it
                 // is a different object.
                 if (_selectDataModel.SelectedList.ToList().FindIndex(s => s.Key == p.Key) == -1)
                 {
                     _selectDataModel.SelectedList.Add(p);
                 }
             });
            Messenger.Default.Send(_selectDataModel.SelectedList.Cast<SourceData>().ToList(), MessengerCmd.ReportSelectedInfo);
        }

        private void DeleteData()
        {
            // Removal goes through IndexOf, so only items found in SelectedList are removed;
            // unlike AddData, this does not compare by Key.
            for (int i = destSelectList.Count - 1; i >= 0; i--)
            {
                if (_selectDataModel.SelectedList.IndexOf(destSelectList[i]) != -1)
                {
                    _selectDataModel.SelectedList.Remove(destSelectList[i]);
                }
            }
            Messenger.Default.Send(_selectDataModel.SelectedList.Cast<SourceData>().ToList(), MessengerCmd.ReportSelectedInfo);

        }

        private void AllSelectionChanged(IList items)
        {
            ChangedSelected(srcSelectList, items);
        }
        private void SelectionChanged(IList items)
        {
            ChangedSelected(destSelectList, items);
        }
        /// <summary>
        /// Records the double-clicked selection first, because AddData reads srcSelectList.
        /// </summary>
        private void AllMouseDoubleClick(IList items)
        {
            ChangedSelected(srcSelectList, items);
            AddData();
        }
        /// <summary>
        /// Records the double-clicked selection first, because DeleteData reads destSelectList.
        /// </summary>
        private void SelectionMouseDoubleClick(IList items)
        {
            ChangedSelected(destSelectList, items);
            DeleteData();
        }

        /// <summary>
        /// Cleared first, so null or empty input empties the list; every item must be a SourceData
        /// or Cast throws InvalidCastException.
        /// </summary>
        private void ChangedSelected(List<SourceData> list, IList items)
        {
            list.Clear();
            if (items == null || items.Count <= 0)
            {
                return;
            }
            List<SourceData> tempList = items.Cast<SourceData>().ToList();
            list.AddRange(tempList);
        }
        #endregion
    }
}
