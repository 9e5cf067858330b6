/*
 * Keeps an editable list of hex command lines, persists it as XML at FileHelp.DataHex() and sends
 * the selected lines as byte arrays through the MVVM Light messenger. The constructor loads the
 * saved list when the file exists and wires each entry to SendCmdCommand. Register adds entries
 * from DP exception lists received on a given token. SendCmd converts every selected line, raises
 * the shared timeingsendflag and sends the list with TokenName as the token, so TokenName must be
 * set before sending; StopSendCmd clears that flag.
 */
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

namespace DebugHelper.Common.ViewModel
{
    public class HexSendViewModel : ViewModelBase
    {
        #region 这块是 Model 代码块
        
        private string _name;
        private HexSendModel _hexSendModel;

        /// <summary>
        /// Messenger token under which SendCmd sends the converted byte arrays.
        /// </summary>
        public string TokenName
        {
            get => _name;
            set
            {
                _name = value;
                RaisePropertyChanged(() => TokenName);
            }
        }

        public HexSendModel HexSendmodel
        {
            get => _hexSendModel;
            set
            {
                _hexSendModel = value;
                RaisePropertyChanged(() => HexSendmodel);
            }
        }
        #endregion

        public HexSendViewModel() 
        {
            // Starts from an empty list so that the loop below and the commands have a model even
            // when no saved file exists; a saved file replaces it.
            HexSendmodel = new HexSendModel { CmdInfoList = new ObservableCollection<HexSendCmdInfo>()};
            if (File.Exists(FileHelp.DataHex()))
            {
                HexSendmodel = Function.ReadConfig<HexSendModel>(FileHelp.DataHex());
            }

            // Every entry, loaded or default, gets this view model's send command, so each entry's
            // command runs SendCmd here.
            foreach (var item in HexSendmodel.CmdInfoList)
            {
                item.SendCmdCommand = SendCmdCommand;
            }
        }

        #region DP指令交互
        /// <summary>
        /// An empty or null msgId registers nothing. Lists received on the token are appended
        /// through AddDpCmd.
        /// </summary>
        public void Register(string msgId)
        {
            if (!string.IsNullOrEmpty(msgId))
            {
                Messenger.Default.Register<ObservableCollection<DpExceptionInfoModel>>(this, msgId, (msg) =>
                {
                    AddDpCmd(msg);
                });
            }
        }

        private void AddDpCmd(ObservableCollection<DpExceptionInfoModel> list)
        {
            // Each received item becomes an unselected entry holding its Cmd and CmdRemarks.
            // Entries are appended without a duplicate check, so receiving the same list twice
            // shows each command twice.
            list.Cast<DpExceptionInfoModel>().ToList().ForEach(p =>
            {
                HexSendCmdInfo info = new HexSendCmdInfo
                {
                    HexCmdShow = p.Cmd,
                    Remark = p.CmdRemarks,
                    Isselected = false,
                    SendCmdCommand = SendCmdCommand
                };
                HexSendmodel.CmdInfoList.Add(info);
            });

        }

        #endregion

        #region 命令
        private RelayCommand _addCmdCommand;

        public RelayCommand AddCmdCommand
        {
            get 
            {
                if (_addCmdCommand == null)
                {
                    return new RelayCommand(AddCmd);
                }
                return _addCmdCommand;
            }
            set { _addCmdCommand = value; }
        }

        private RelayCommand _saveCommand;

        public RelayCommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    return new RelayCommand(Save);
                }
                return _saveCommand;
            }
            set
            {
                _saveCommand = value;
            }
        }
        private RelayCommand _sendCmdCommand;

        public RelayCommand SendCmdCommand
        {
            get 
            {
                if (_sendCmdCommand == null)
                {
                    return new RelayCommand(SendCmd);
                }
                return _sendCmdCommand;
            }
            set { _sendCmdCommand = value; }
        }
        private RelayCommand _stopsendCmdCommand;

        public RelayCommand StopsendCmdCommand
        {
            get
            {
                if (_stopsendCmdCommand == null)
                {
                    return new RelayCommand(StopSendCmd);
                }
                return _stopsendCmdCommand;
            }
            set
            {
                _stopsendCmdCommand = value;
            }
        }
        private RelayCommand _delCmdCommand;

        public RelayCommand DelCmdCommand
        {
            get
            {
                if (_delCmdCommand == null)
                {
                    return new RelayCommand(DelCmd);
                }
                return _delCmdCommand;
            }
            set
            {
                _delCmdCommand = value;
            }
        }

        #endregion
        private void AddCmd()
        {
            HexSendCmdInfo info = new HexSendCmdInfo
            {
                HexCmdShow = string.Empty,
                Remark = string.Empty,
                Isselected = false,
                SendCmdCommand = SendCmdCommand
            };
            HexSendmodel.CmdInfoList.Add(info);
        }

        private void SendCmd()
        {
            // An empty or missing list returns before anything is logged or sent.
            if (HexSendmodel.CmdInfoList == null || HexSendmodel.CmdInfoList.Count <= 0)
            {
                return;
            }
            try
            {
                List<byte[]> BuffData = new List<byte[]>();
                // Only selected entries are converted, in list order. Whitespace is stripped
                // first, e.g. "AA 55 01" becomes "AA5501" before it reaches
                // Function.HexStringToBytes.
                HexSendmodel.CmdInfoList.Cast<HexSendCmdInfo>().ToList().ForEach(p =>
                {
                    if (p.Isselected)
                    {
                        byte[] buff = Function.HexStringToBytes(System.Text.RegularExpressions.Regex.Replace(p.HexCmdShow, @"\s", ""));
                        BuffData.Add(buff);
                    }
                });
                // If no entry is selected, nothing is sent and the flag is left unchanged.
                if (BuffData.Count > 0)
                {
                    // The flag is raised before the send and stays true until StopSendCmd clears
                    // it.
                    SingletonInfo.GetInstance().timeingsendflag = true;
                    Messenger.Default.Send(BuffData, TokenName);
                }
            }
            catch (Exception ex)
            {
                // Any conversion failure aborts the whole batch, because the send comes after the
                // loop. The error is logged and the localized DataErr text is shown.
                CommonPara.Log.Error(CommonPara.DebugMcuName + "-将HexCmd数据分发到各自处理页面失败：" + ex);
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["DataErr"].ToString(), MessengerCmd.SendCommonMessageShow);
            }
        }

        private void StopSendCmd()
        {
            SingletonInfo.GetInstance().timeingsendflag = false;
        }

        private void Save()
        {
            FileStream fs = null;
            StreamWriter wr = null;
            try
            {
                string strxml = Function.XmlSerialize<HexSendModel>(HexSendmodel);
                // FileMode.Create replaces any existing file, so the file holds only the current
                // list.
                fs = new FileStream(FileHelp.DataHex(), FileMode.Create, FileAccess.ReadWrite);
                wr = new StreamWriter(fs);
                wr.WriteLine(strxml);
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["SaveSuc"].ToString(), MessengerCmd.SendCommonMessageShow);
            }
            catch (Exception ex)
            {
                CommonPara.Log.Error(CommonPara.DebugMcuName + "-将HexCmd数据保存到文件失败：" + ex);
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["SaveErr"].ToString(), MessengerCmd.SendCommonMessageShow);
            }
            finally
            {
                // The writer is closed before the stream it wraps. The null checks skip whichever
                // object was never created because an earlier step threw.
                if (wr != null)
                {
                    wr.Close();
                    wr = null;
                }
                if (fs != null)
                {
                    fs.Close();
                    fs = null;
                }
            }
        }
        
        private void DelCmd()
        {
            // Removes the entry held in SeletionItem. The null-conditional operators skip the call
            // when the model or its list is null.
            HexSendmodel?.CmdInfoList?.Remove(HexSendmodel.SeletionItem);
        }
    }
}
