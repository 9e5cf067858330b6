/*
 * Moves SourceData items between an available list and a selected list held in a SelectDataModel,
 * driven by selection, button and double-click commands. Selection commands copy the current
 * selection of either list into srcSelectList or destSelectList. Add and Delete then act on those
 * copies and broadcast the new selected list on the ControlName token. A double-click first
 * records the clicked selection and then adds or deletes at once.
 */
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DebugHelper.Common.ViewModel
{
	public class SelectDataExViewModel: ViewModelBase
	{
		/// <summary>
		/// Messenger token used for every broadcast of the selected list.
		/// </summary>
		public string ControlName;
		private SelectDataModel _selectDataModel;

		public SelectDataModel SelectDataModel
		{
			get { return _selectDataModel; }
			set
			{
				_selectDataModel = value;
				RaisePropertyChanged(() => SelectDataModel);
			}
		}

		/// <summary>
		/// Mirror the current selection in the available list and in the selected list;
		/// ChangedSelected refreshes them on each selection change.
		/// </summary>
		private List<SourceData> srcSelectList = new List<SourceData>();
		private List<SourceData> destSelectList = new List<SourceData>();

        #region 构造
        public SelectDataExViewModel()
		{
			_selectDataModel = new SelectDataModel();
		}
		#endregion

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
				// Duplicates are skipped through IndexOf, which compares using the items' Equals.
				if (_selectDataModel.SelectedList.IndexOf(p) == -1)
				{
					_selectDataModel.SelectedList.Add(p);
				}
			});
			// The broadcast is a new List copy, and it is sent even when nothing was added.
			Messenger.Default.Send(_selectDataModel.SelectedList.Cast<SourceData>().ToList(), ControlName);
		}

		private void DeleteData()
		{
			// Each selected item still present in SelectedList is removed; items already gone are
			// ignored.
			for (int i = destSelectList.Count - 1; i >= 0; i--)
			{
				if (_selectDataModel.SelectedList.IndexOf(destSelectList[i]) != -1)
				{
					_selectDataModel.SelectedList.Remove(destSelectList[i]);
				}
			}
			Messenger.Default.Send(_selectDataModel.SelectedList.Cast<SourceData>().ToList(), ControlName);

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
		private void SelectionMouseDoubleClick(IList items)
		{
			ChangedSelected(destSelectList, items);
			DeleteData();
		}

		private void ChangedSelected(List<SourceData> list, IList items)
		{
			// Cleared first, so a null or empty selection leaves the list empty; every item must
			// be a SourceData or Cast throws InvalidCastException.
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
