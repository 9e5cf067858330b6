/*
 * Lists temporary-password operations that arrive as messages and lets the user choose a result
 * for each before reporting them. RegisterInit subscribes on a caller-chosen token. Each incoming
 * model gets localized text from SetShowText and is then passed to InitDataHandler; this class
 * does not add it to TempModel itself. A language change relabels every listed row, and the report
 * command sends the checked rows on ReportMessageId.
 */
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DebugHelper.Common.ViewModel
{
    /// <summary>
    /// 临时密码管理：设备上报的临时密码操作逐条列出，选好结果后把勾选的条目上报
    /// </summary>
    public class TempPwdManagementViewModel : ViewModelBase
    {
        public delegate void InitDataDelegate(TempPwdManagementModel model);
        /// <summary>
        /// Null by default; the null-conditional invoke in RegisterInit then skips it.
        /// </summary>
        public InitDataDelegate InitDataHandler = null;  //供外部调用,进行数据的传输

        public string ReportMessageId = null;  //上报传输

        private ObservableCollection<TempPwdManagementModel> tempModel;
        public ObservableCollection<TempPwdManagementModel> TempModel
        {
            get { return tempModel; }
            set { tempModel = value; RaisePropertyChanged(() => TempModel); }
        }

        /// <summary>
        /// 操作ID对应的名称：2创建、3删除、4修改、5冻结、6解冻、7清空
        /// </summary>
        private readonly Dictionary<int, string> operationDic = new Dictionary<int, string> { { 2, "Create" }, { 3, "Del" }, { 4, "Modify" }, { 5, "Freeze" }, { 6, "Unfreeze" }, { 7, "Clear" } };
        private readonly Dictionary<int, string> createDic = new Dictionary<int, string> { { 0, "Fail" }, { 1, "Success" }, { 2, "Repeat" }, { 3, "Full" } };
        private readonly Dictionary<int, string> commonDic = new Dictionary<int, string> { { 0, "Fail" }, { 1, "Success" }, { 2, "NoExist" } };

        private RelayCommand _reportCommand;
        private RelayCommand _cleanCommand;

        public TempPwdManagementViewModel()
        {
            TempModel = new ObservableCollection<TempPwdManagementModel>();
            // ToList takes a snapshot before the rows are relabeled, and each row keeps its chosen
            // result key.
            Messenger.Default.Register<LanguageType>(this, MessengerCmd.ChangeLanguage, msg => TempModel.ToList().ForEach(SetShowText));
        }

        public void RegisterInit(string initId)
        {
            // The callback runs for every TempPwdManagementModel sent on initId.
            Messenger.Default.Register<TempPwdManagementModel>(this, initId, msg =>
            {
                SetShowText(msg);
                InitDataHandler?.Invoke(msg);
            });
        }

        /// <summary>
        /// 按当前语言设置操作名、一次性标志和结果列表，保留已选结果
        /// </summary>
        private void SetShowText(TempPwdManagementModel model)
        {
            var dic = SingletonInfo.GetInstance().globalresdic;
            // Unknown operation IDs, such as 1 or 8, fall back to the "UnknownState" resource
            // text.
            model.OperationName = dic[operationDic.ContainsKey(model.OperationId) ? operationDic[model.OperationId] : "UnknownState"]?.ToString();
            // With -1, IsDisposableShow is left untouched; any value other than Disposable shows
            // NO.
            if (model.IsDisposableId != -1)
            {
                model.IsDisposableShow = dic[model.IsDisposableId == (int)Isdisposable.Disposable ? "YES" : "NO"]?.ToString();
            }
            // A row with no State yet starts at key 0, which both result maps label Fail.
            int key = model.State?.Key ?? 0;
            // Create (ID 2) offers four results, including Repeat and Full; other operations offer
            // Fail, Success and NoExist. The list is rebuilt on each call so its names follow the
            // current language.
            model.StateList = new ObservableCollection<ComboBoxInfoModel<int>>((model.OperationId == 2 ? createDic : commonDic)
                .Select(p => new ComboBoxInfoModel<int> { Key = p.Key, DisplayName = dic[p.Value]?.ToString() }));
            // First throws if the kept key is missing from the new list, for example key 3 on a
            // row whose operation is not Create.
            model.State = model.StateList.First(p => p.Key == key);
        }

        public RelayCommand ReportCommand
        {
            // Until the field is set, each get returns a new command, because the created command
            // is not stored.
            get { return _reportCommand ?? new RelayCommand(ReportPwd); }
            set { _reportCommand = value; }
        }

        public RelayCommand CleanCommand
        {
            get { return _cleanCommand ?? new RelayCommand(() => TempModel.Clear()); }
            set { _cleanCommand = value; }
        }

        /// <summary>
        /// 上报勾选的条目
        /// </summary>
        private void ReportPwd()
        {
            // An empty list sends nothing; a list with no checked rows still sends an empty list.
            if (TempModel.Count <= 0)
            {
                return;
            }
            // The payload is a List<TempPwdManagementModel>, so receivers must register for that
            // exact type on ReportMessageId.
            Messenger.Default.Send(TempModel.Where(p => p.IsChecked).ToList(), ReportMessageId);
        }
    }
}
