/*
 * Turns room-card operation records received through the MVVM Light messenger into localized rows,
 * and reports the rows the user checked. After RegisterInit subscribes to a token chosen by the
 * caller, each incoming model gets its card type text, operation name and a localized state
 * drop-down. It is then passed to InitDataHandler; nothing in this class adds it to CardModel. A
 * language-change message re-translates every row in CardModel and rebuilds its drop-down, keeping
 * the chosen state key. The report command sends the checked rows on the ReportMessageId token,
 * and the clean command empties the collection.
 */
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DebugHelper.Common.ViewModel
{
    public class RoomCardManagementViewModel : ViewModelBase
    {
        /// <summary>
        /// Callback signature used to hand a fully prepared card model to the owner of this view
        /// model.
        /// </summary>
        public delegate void InitDataDelegate(RoomCardManagementModel model);
        /// <summary>
        /// Invoked at the end of InitCardInfo with the prepared model; InitCardInfo skips the call
        /// while it is null.
        /// </summary>
        public InitDataDelegate InitDataHandler = null;  //供外部调用,进行数据的传输
        private ObservableCollection<RoomCardManagementModel> cardModel;//上报,清理
        /// <summary>
        /// Messenger token used by ReportCard; the owner must set it to the token its subscriber
        /// listens on.
        /// </summary>
        public string ReportMessageId = null;  //上报传输
        private RelayCommand _reportCommand;
        private RelayCommand _cleanCommand;

        public ObservableCollection<RoomCardManagementModel> CardModel
        {
            get
            {
                return cardModel;
            }
            set
            {
                cardModel = value; RaisePropertyChanged(() => CardModel);
            }
        }

        /// <summary>
        /// State drop-down entries for create operations (OperationId 36): keys 0 to 3, each value
        /// a key into the global resource dictionary for its display text.
        /// </summary>
        private Dictionary<int, string> createDic = new Dictionary<int, string>();
        /// <summary>
        /// State entries for every other operation: keys 0 to 2, without the Repeat and Full
        /// choices.
        /// </summary>
        private Dictionary<int, string> commonDic = new Dictionary<int, string>();
        #region 构造
        public RoomCardManagementViewModel()
        {
            CardModel = new ObservableCollection<RoomCardManagementModel>();
            // Language changes arrive here for the whole lifetime of the instance, so rows already
            // in CardModel are re-translated.
            Messenger.Default.Register<LanguageType>(this, MessengerCmd.ChangeLanguage, (LanguageType msg) => { ChangeLanguage(msg); });
            createDic.Add(0, "Fail");
            createDic.Add(1, "Success");
            createDic.Add(2, "Repeat");
            createDic.Add(3, "Full");
            commonDic.Add(0, "Fail");
            commonDic.Add(1, "Success");
            commonDic.Add(2, "NoExist");
        }
        #endregion

        /// <summary>
        /// Until this is called, no card models are received; calling it with two different tokens
        /// makes both deliver to InitCardInfo.
        /// </summary>
        public void RegisterInit(string initId)
        {

            Messenger.Default.Register<RoomCardManagementModel>(this, initId, (RoomCardManagementModel msg) => { InitCardInfo(msg); }); //添加数据明细

        }

        /// <summary>
        /// 动态修改语言
        /// </summary>
        /// <param name="tye"></param>
        private void ChangeLanguage(LanguageType tye)
        {
            // There is nothing to translate when the collection is null or empty.
            if (CardModel == null || CardModel.Count <= 0)
            {
                return;
            }
            CardModel.Cast<RoomCardManagementModel>().ToList().ForEach(p =>
            {
                // A CardTypeId of -1 keeps the current card type text; 1 maps to the IC card text
                // and any other id to the identity card text.
                if (p.CardTypeId != -1)
                {
                    p.CardType = p.CardTypeId == 1 ? SingletonInfo.GetInstance().globalresdic["ICCard"].ToString() : SingletonInfo.GetInstance().globalresdic["IdentityCard"].ToString();
                }

                // Operation ids 36 to 40 map to create, delete, modify, freeze and unfreeze; any
                // other id keeps its old name here.
                if (p.OperationId == 36)
                {
                    p.OperationName = SingletonInfo.GetInstance().globalresdic["Create"].ToString();
                }
                else if (p.OperationId == 37)
                {
                    p.OperationName = SingletonInfo.GetInstance().globalresdic["Del"].ToString();
                }
                else if (p.OperationId == 38)
                {
                    p.OperationName = SingletonInfo.GetInstance().globalresdic["Modify"].ToString();
                }
                else if (p.OperationId == 39)
                {
                    p.OperationName = SingletonInfo.GetInstance().globalresdic["Freeze"].ToString();
                }
                else if (p.OperationId == 40)
                {
                    p.OperationName = SingletonInfo.GetInstance().globalresdic["Unfreeze"].ToString();
                }
                // The chosen key is saved before the list is rebuilt because State is then pointed
                // at the new entry with the same key. For example, a create row in state 2 ends on
                // the newly translated Repeat entry. First throws InvalidOperationException if the
                // rebuilt list has no entry with that key.
                int index = p.State.Key;
                p.StateList.Clear();
                #region 转换下拉内容
                // Create rows get the four-entry list and all others the three-entry list, the
                // same choice InitState makes.
                if (p.OperationId == 36) //创建
                {
                    foreach (var item in createDic) //创建的时候，需要添加额外的类型
                    {
                        ComboBoxInfoModel<int> tempModel = new ComboBoxInfoModel<int>();
                        tempModel.Key = item.Key;
                        tempModel.DisplayName = SingletonInfo.GetInstance().globalresdic[item.Value].ToString();
                        p.StateList.Add(tempModel);
                    }
                }
                else
                {
                    foreach (var item in commonDic)
                    {
                        ComboBoxInfoModel<int> tempModel = new ComboBoxInfoModel<int>();
                        tempModel.Key = item.Key;
                        tempModel.DisplayName = SingletonInfo.GetInstance().globalresdic[item.Value].ToString();
                        p.StateList.Add(tempModel);
                    }
                } 
                #endregion

                //默认值
                p.State = p.StateList.First(s => s.Key == index);
            });
        }


        /// <summary>
        /// Prepares one incoming model in place and then passes it on; the model is not added to
        /// CardModel here.
        /// </summary>
        private void InitCardInfo(RoomCardManagementModel model)
        {
            // Recreates the collection if it was set to null, so later reports and language
            // changes have a collection to walk.
            if (CardModel == null)
            {
                CardModel = new ObservableCollection<RoomCardManagementModel>();
            }
            //房卡类型判断
            if (model.CardTypeId != -1)
            {
                model.CardType = model.CardTypeId == 1 ? SingletonInfo.GetInstance().globalresdic["ICCard"].ToString() : SingletonInfo.GetInstance().globalresdic["IdentityCard"].ToString();
            }
            //操作类型判断
            if (model.OperationId == 36)
            {
                model.OperationName = SingletonInfo.GetInstance().globalresdic["Create"].ToString();
            }
            else if (model.OperationId == 37)
            {
                model.OperationName = SingletonInfo.GetInstance().globalresdic["Del"].ToString();
            }
            else if (model.OperationId == 38)
            {
                model.OperationName = SingletonInfo.GetInstance().globalresdic["Modify"].ToString();
            }
            else if (model.OperationId == 39)
            {
                model.OperationName = SingletonInfo.GetInstance().globalresdic["Freeze"].ToString();
            }
            else if (model.OperationId == 40)
            {
                model.OperationName = SingletonInfo.GetInstance().globalresdic["Unfreeze"].ToString();
            }
            else
            {
                // Unknown operation ids are only logged; the model still gets a state list and is
                // still passed to the handler.
                CommonPara.Log.Info("房卡操作时，操作类型不正确：" + model.OperationId);
            }
            // The state list is built before the handler runs, so receivers get a model with
            // StateList and State already set.
            InitState(model);
            if ( InitDataHandler != null )
            {
                InitDataHandler(model);  //数据传输
            }
        }

        /// <summary>
        /// Always replaces StateList with a new collection, discarding any list the sender
        /// supplied.
        /// </summary>
        private void InitState(RoomCardManagementModel model)
        {
            model.StateList = new ObservableCollection<ComboBoxInfoModel<int>>();
            if (model.OperationId == 36)  //创建
            {
                foreach (var item in createDic) //创建的时候，需要添加额外的类型
                {
                    ComboBoxInfoModel<int> tempModel = new ComboBoxInfoModel<int>();
                    tempModel.Key = item.Key;
                    tempModel.DisplayName = SingletonInfo.GetInstance().globalresdic[item.Value].ToString();
                    model.StateList.Add(tempModel);
                }
            }
            else
            {
                foreach (var item in commonDic)
                {
                    ComboBoxInfoModel<int> tempModel = new ComboBoxInfoModel<int>();
                    tempModel.Key = item.Key;
                    tempModel.DisplayName = SingletonInfo.GetInstance().globalresdic[item.Value].ToString();
                    model.StateList.Add(tempModel);
                }
            }
            // New models start on the first entry of the rebuilt list.
            model.State = model.StateList[0];
        }

        #region 操作

        public RelayCommand ReportCommand
        {
            get
            {
                // Unless a command was assigned through the setter, each read builds a new
                // RelayCommand bound to ReportCard.
                return _reportCommand ?? new RelayCommand(ReportCard);
            }
            set
            {
                _reportCommand = value;
            }
        }
        public RelayCommand CleanCommand
        {
            get
            {
                // Same pattern as ReportCommand: a new RelayCommand bound to CleanCard on each
                // read unless one was assigned.
                return _cleanCommand ?? new RelayCommand(CleanCard);
            }
            set
            {
                _cleanCommand = value;
            }
        }
        /// <summary>
        /// 上报
        /// </summary>
        private void ReportCard()
        {
            // With no rows nothing is sent; with rows but none checked, an empty list is still
            // sent.
            if (CardModel == null || CardModel.Count <= 0)
            {
                return;
            }

            // Only rows whose IsChecked is true are collected, in collection order.
            List<RoomCardManagementModel> list = new List<RoomCardManagementModel>();
            CardModel.Cast<RoomCardManagementModel>().ToList().ForEach(p =>
            {
                if (p.IsChecked) //说明被选择
                {
                    list.Add(p);
                }
            });
            // Receivers get a new List holding the same row objects, so changes to a row affect
            // CardModel's row, while adding to or removing from the list does not.
            Messenger.Default.Send(list, ReportMessageId); //发送消息
        }
        /// <summary>
        /// 清理
        /// </summary>
        private void CleanCard()
        {
            // Removes every row; the ObservableCollection raises a Reset change for bound views.
            CardModel.Clear();
        }

        #endregion


    }
}
