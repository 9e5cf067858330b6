/*
 * Holds a password model with two tables of ten blank rows each, PwdList and PwdScheduleList, and
 * fills each row's two drop-down choices. The constructor builds the rows before it runs
 * InitIsDisposable and InitValidStatus, and that order matters because both init methods walk both
 * lists. Each init method rebuilds a row's options as key 0 and key 1, taking their text from
 * SingletonInfo's globalresdic. It then reselects the option whose key matches the row's earlier
 * choice, so running it again refreshes the shown text without losing selections.
 */
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using System.Linq;

namespace DebugHelper.Common.ViewModel
{
    public class CloudTempPwdViewModel : ViewModelBase
    {
        private CloudTempPwdModel _pwdModel;
        public CloudTempPwdModel PwdModel
        {
            get { return _pwdModel; }

            set { _pwdModel = value; RaisePropertyChanged(() => PwdModel); }
        }


        public CloudTempPwdViewModel()
        {
            PwdModel = new CloudTempPwdModel();
            // Ten rows are created in each list up front with no selection, so the init calls
            // below put every row on key 0.
            PwdModel.PwdList = new ObservableCollection<CloudTempPwdInfoModel>();
            for (int i = 0; i < 10; i++)
            {
                CloudTempPwdInfoModel info = new CloudTempPwdInfoModel();
                PwdModel.PwdList.Add(info);
            }
            PwdModel.PwdScheduleList = new ObservableCollection<CloudTempPwdInfoModel>();
            for (int i = 0; i < 10; i++)
            {
                CloudTempPwdInfoModel info = new CloudTempPwdInfoModel();
                PwdModel.PwdScheduleList.Add(info);
            }
            InitIsDisposable();
            InitValidStatus();
        }

        /// <summary>
        /// Key 0 maps to the NO text and key 1 to YES, so a row with no earlier choice ends up on
        /// NO.
        /// </summary>
        public void InitIsDisposable()
        {
            PwdModel.PwdList.ToList().ForEach(p =>
            {
                // The current key is read first because the Clear and the null assignment below
                // drop the old selection; a row with nothing selected falls back to 0.
                int key = p?.IsDisposable?.Key ?? 0;

                if (p.IsDisposableList == null)
                {
                    p.IsDisposableList = new ObservableCollection<ComboBoxInfoModel<int>>();
                }
                else
                {
                    p.IsDisposableList.Clear();
                }
                // Setting the selection to null keeps the row from pointing at an option object
                // that is no longer in its list.
                p.IsDisposable = null;

                ComboBoxInfoModel<int> info1 = new ComboBoxInfoModel<int>();
                info1.Key = 0;
                info1.DisplayName = SingletonInfo.GetInstance().globalresdic["NO"].ToString();
                ComboBoxInfoModel<int> info2 = new ComboBoxInfoModel<int>();
                info2.Key = 1;
                info2.DisplayName = SingletonInfo.GetInstance().globalresdic["YES"].ToString();
                p.IsDisposableList.Add(info1);
                p.IsDisposableList.Add(info2);
                // First needs the stored key to be 0 or 1; any other key finds no option and First
                // throws InvalidOperationException.
                p.IsDisposable = p.IsDisposableList.First(i => i.Key == key);
            });
            // The same rebuild as above, applied to the schedule rows.
            PwdModel.PwdScheduleList.ToList().ForEach(p =>
            {
                int key = p?.IsDisposable?.Key ?? 0;

                if (p.IsDisposableList == null)
                {
                    p.IsDisposableList = new ObservableCollection<ComboBoxInfoModel<int>>();
                }
                else
                {
                    p.IsDisposableList.Clear();
                }
                p.IsDisposable = null;

                ComboBoxInfoModel<int> info1 = new ComboBoxInfoModel<int>();
                info1.Key = 0;
                info1.DisplayName = SingletonInfo.GetInstance().globalresdic["NO"].ToString();
                ComboBoxInfoModel<int> info2 = new ComboBoxInfoModel<int>();
                info2.Key = 1;
                info2.DisplayName = SingletonInfo.GetInstance().globalresdic["YES"].ToString();
                p.IsDisposableList.Add(info1);
                p.IsDisposableList.Add(info2);
                p.IsDisposable = p.IsDisposableList.First(i => i.Key == key);
            });
        }

        /// <summary>
        /// Key 0 is the Valid text and key 1 the Invalid text, so rows without a choice default to
        /// Valid.
        /// </summary>
        public void InitValidStatus()
        {
            PwdModel.PwdList.ToList().ForEach(p =>
            {
                int key = p?.ValidStatus?.Key ?? 0;

                if (p.ValidStatusList == null)
                {
                    p.ValidStatusList = new ObservableCollection<ComboBoxInfoModel<int>>();
                }
                else
                {
                    p.ValidStatusList.Clear();
                }
                p.ValidStatus = null;

                ComboBoxInfoModel<int> info1 = new ComboBoxInfoModel<int>();
                info1.Key = 0;
                info1.DisplayName = SingletonInfo.GetInstance().globalresdic["Valid"].ToString();
                ComboBoxInfoModel<int> info2 = new ComboBoxInfoModel<int>();
                info2.Key = 1;
                info2.DisplayName = SingletonInfo.GetInstance().globalresdic["Invalid"].ToString();
                p.ValidStatusList.Add(info1);
                p.ValidStatusList.Add(info2);
                p.ValidStatus = p.ValidStatusList.First(i => i.Key == key);
            });

            PwdModel.PwdScheduleList.ToList().ForEach(p =>
            {
                // As in the first list, the old key survives the rebuild, so a row marked Invalid
                // stays Invalid.
                int key = p?.ValidStatus?.Key ?? 0;

                if (p.ValidStatusList == null)
                {
                    p.ValidStatusList = new ObservableCollection<ComboBoxInfoModel<int>>();
                }
                else
                {
                    p.ValidStatusList.Clear();
                }

                p.ValidStatus = null;
                ComboBoxInfoModel<int> info1 = new ComboBoxInfoModel<int>();
                info1.Key = 0;
                info1.DisplayName = SingletonInfo.GetInstance().globalresdic["Valid"].ToString();
                ComboBoxInfoModel<int> info2 = new ComboBoxInfoModel<int>();
                info2.Key = 1;
                info2.DisplayName = SingletonInfo.GetInstance().globalresdic["Invalid"].ToString();
                p.ValidStatusList.Add(info1);
                p.ValidStatusList.Add(info2);
                p.ValidStatus = p.ValidStatusList.First(i => i.Key == key);
            });

        }
    }
}
