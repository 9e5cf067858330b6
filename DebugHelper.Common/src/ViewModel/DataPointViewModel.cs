/*
 * Backs a data-point (DP) editor. The user picks a DP and a value, AddCmd encodes them into a byte
 * frame and appends a DPCmdInfo to DPModel.DPCmdInfoList, and ReportCmd hands that list to
 * listeners through the MVVM Light Messenger. SetSelectType sets the device use type and fills the
 * matching time-type list; for record-type DPs, that use type then decides which ReportDpInfo
 * variant is sent. Messages use tokens prefixed with Name, so a receiver must register under the
 * same Name to get them. ShowRangValue pages large numeric ranges into PropertyList 1000 entries
 * at a time.
 */
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace DebugHelper.Common.ViewModel
{
    public class DataPointViewModel : BaseDataViewModel
    {
        /// <summary>
        /// Prefix for the Messenger tokens built in ReportCmd and the Send methods (Name +
        /// "ReportCmd", Name + "ReportExCmd"), so receivers must register with the same prefixed
        /// token.
        /// </summary>
        public string Name;
        /// <summary>
        /// Set only by SetSelectType. ReportCmd uses it to choose the record-sending path, and
        /// ChangeLanguage uses it to rebuild the Bluetooth time list with the same flag.
        /// </summary>
        protected DpUseType dpUseType;

        #region 属性字段

        private DataPointModel _dataPointModel;
        /// <summary>
        /// The setter raises PropertyChanged, so bindings see a newly assigned model; changes
        /// inside the existing model rely on that model's own notifications.
        /// </summary>
        public DataPointModel DPModel
        {
            get
            {
                return _dataPointModel;
            }
            set
            {
                _dataPointModel = value;
                RaisePropertyChanged(() => DPModel);
            }
        }
        #endregion

        /// <summary>
        /// Page size for ShowRangValue: each call puts at most this many value entries into
        /// PropertyList.
        /// </summary>
        public readonly int EveryShowNum = 1000;
        public DataPointViewModel()
        {
            // Every collection is created empty up front, so AddCmd, CleanCmd and ReportCmd can
            // use DPCmdInfoList without null checks on the constructor path.
            DPModel = new DataPointModel() { DpCmdList = new ObservableCollection<ComboboxInfoModel_DP>(), PropertyList = new ObservableCollection<ComboboxInfoModel_DP>(), DPCmdInfoList = new ObservableCollection<DPCmdInfo>(), DevIdList = new ObservableCollection<ComboBoxInfoModel<string>>() };
            InitData(DPModel);
            // The handler is registered with the MessengerCmd.ChangeLanguage token, so only
            // messages sent with that token reach ChangeLanguage.
            Messenger.Default.Register<LanguageType>(this, MessengerCmd.ChangeLanguage, delegate (LanguageType msg)
            {
                ChangeLanguage(msg);
            });
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        protected void InitData(DataPointModel model)
        {
            // The first entry of the DP type list becomes the default selection; this assumes
            // GetDpTypeList returns at least one item.
            model.DpTypeList = GetDpTypeList();
            model.DpType = model.DpTypeList[0];
            // These defaults carry only a Key and no display text. ChangeLanguage skips lists that
            // are still null or empty, so these objects stay as they are until SetSelectType fills
            // the matching list.
            model.TimeType = new ComboBoxInfoModel<DpTimeType>() { Key = DpTimeType.MCUReport };
            model.WiFiDoorLockTimeType = new ComboBoxInfoModel<WiFiDoorLockDpTimeType>() { Key = WiFiDoorLockDpTimeType.None };
        }

        /// <summary>
        /// 设置点击类型
        /// </summary>
        /// <param name="type">类型</param>
        /// <param name="model">实体</param>
        public void SetSelectType(DpUseType type, DataPointModel model)
        {
            // Only the list for the chosen type is filled and its first entry selected. Lists for
            // other types keep whatever they held before, and NB and any unlisted type fill no
            // list at all.
            dpUseType = type;
            if (DpUseType.ZigBeeApartmentDoorLock == type)
            {
                model.DpTimeList = GetTimeTypeList();
                model.TimeType = model.DpTimeList[0];
            }
            else if (type == DpUseType.WiFiDoorLock)
            {
                model.WiFiDoorLockDpTimeList = GetTimeTypeExList();
                model.WiFiDoorLockTimeType = model.WiFiDoorLockDpTimeList[0];
            }
            else if (type == DpUseType.BleDoorLock)
            {
                // BleDoorLock and BleSinglePoint share the same list and selection and differ only
                // in the flag passed to GetBleDoorLockDpTimeList.
                model.BleDoorLockDpTimeList = GetBleDoorLockDpTimeList(false);
                model.BleDoorLockTimeType = model.BleDoorLockDpTimeList[0];
            }
            else if (type == DpUseType.WiFiLowPower)
            {
                model.WiFiLowPowerDpTimeList = GetWiFiLowPowerDpTimeList();
                model.WiFiLowPowerTimeType = model.WiFiLowPowerDpTimeList[0];
            }
            else if (type == DpUseType.BleSinglePoint)
            {
                model.BleDoorLockDpTimeList = GetBleDoorLockDpTimeList(true);
                model.BleDoorLockTimeType = model.BleDoorLockDpTimeList[0];
            }
            else if (type == DpUseType.Gateway)
            {
                model.GatewayDpTimeList = GetGatewayDpTimeList();
                model.GatewayTimeType = model.GatewayDpTimeList[0];
            }
        }

        /// <summary>
        /// 定制语言
        /// </summary>
        /// <param name="type"></param>
        private void ChangeLanguage(LanguageType type)
        {
            ChangeLanguage(DPModel);
            ChangeShowPercentage();
        }

        /// <summary>
        /// 定制语言
        /// </summary>
        protected void ChangeLanguage(DataPointModel model)
        {
            // Only lists that have already been filled are rebuilt. The selected Key is saved
            // first and then looked up again in the rebuilt list, so the selection survives the
            // text change; First throws if that key is missing from the new list.
            if (model.DpTypeList?.Count > 0)
            {
                DpDataType selKey = model.DpType.Key;
                model.DpTypeList = GetDpTypeList();
                model.DpType = model.DpTypeList.First(p => p.Key == selKey);
            }

            if (model.DpTimeList?.Count > 0)
            {
                DpTimeType selKey = model.TimeType.Key;
                model.DpTimeList = GetTimeTypeList();
                model.TimeType = model.DpTimeList.First(p => p.Key == selKey);
            }

            if (model.WiFiDoorLockDpTimeList?.Count > 0)
            {
                WiFiDoorLockDpTimeType selKey = model.WiFiDoorLockTimeType.Key;
                model.WiFiDoorLockDpTimeList = GetTimeTypeExList();
                model.WiFiDoorLockTimeType = model.WiFiDoorLockDpTimeList.First(p => p.Key == selKey);
            }

            if (model.BleDoorLockDpTimeList?.Count > 0)
            {
                BleDoorLockDpTimeType selKey = model.BleDoorLockTimeType.Key;
                // Passes the same flag SetSelectType used for this use type, so the rebuilt list
                // has the same entries and the saved key can still be found.
                model.BleDoorLockDpTimeList = GetBleDoorLockDpTimeList(dpUseType == DpUseType.BleSinglePoint);
                model.BleDoorLockTimeType = model.BleDoorLockDpTimeList.First(p => p.Key == selKey);
            }

            if (model.WiFiLowPowerDpTimeList?.Count > 0)
            {
                WiFiLowPowerDpTimeType selKey = model.WiFiLowPowerTimeType.Key;
                model.WiFiLowPowerDpTimeList = GetWiFiLowPowerDpTimeList();
                model.WiFiLowPowerTimeType = model.WiFiLowPowerDpTimeList.First(p => p.Key == selKey);
            }

            if (model.GatewayDpTimeList?.Count > 0)
            {
                GatewayDpTimeType selKey = model.GatewayTimeType.Key;
                model.GatewayDpTimeList = GetGatewayDpTimeList();
                model.GatewayTimeType = model.GatewayDpTimeList.First(p => p.Key == selKey);
            }
        }

        /// <summary>
        /// 定制语言
        /// </summary>
        private void ChangeShowPercentage()
        {
            // ShowPercentage holds a localized label, a colon and a number with "%". Only the part
            // after the last colon is kept and the label is replaced by the current language's
            // ShowPercentage resource. For example, a text ending in ":45%" becomes the new label
            // followed by "45%".
            if (string.IsNullOrEmpty(DPModel.ShowPercentage))
            {
                return;
            }

            // The full-width colon is tried first, then the ASCII colon; if neither is present the
            // text is left as it is.
            int index = DPModel.ShowPercentage.LastIndexOf("：");
            if (index < 0)
            {
                index = DPModel.ShowPercentage.LastIndexOf(":");
            }

            if (index < 0)
            {
                return;
            }

            DPModel.ShowPercentage = SingletonInfo.GetInstance().globalresdic["ShowPercentage"].ToString() + DPModel.ShowPercentage.Substring(index + 1);
        }

        #region Command
        private RelayCommand _addCmdCommand;
        /// <summary>
        /// 增加DP指令
        /// </summary>
        public RelayCommand AddCmdCommand
        {
            // Returns the assigned command if one was set, otherwise a new RelayCommand bound to
            // AddCmd on each read. The other command properties below follow the same pattern.
            get { return _addCmdCommand ?? new RelayCommand(AddCmd); }
            set { _addCmdCommand = value; }
        }

        private RelayCommand _CleanCmdCommand;
        /// <summary>
        /// 清除DP指令
        /// </summary>
        public RelayCommand CleanCmdCommand
        {
            get { return _CleanCmdCommand ?? new RelayCommand(CleanCmd); }
            set { _CleanCmdCommand = value; }
        }

        private RelayCommand _reportCmdCommand;
        /// <summary>
        /// 上报指令
        /// </summary>
        public RelayCommand ReportCmdCommand
        {
            get { return _reportCmdCommand ?? new RelayCommand(ReportCmd); }
            set { _reportCmdCommand = value; }
        }

        private RelayCommand _settingCommand;
        /// <summary>
        /// 设置数据
        /// </summary>
        public RelayCommand SettingCommand
        {
            get { return _settingCommand ?? new RelayCommand(Setting); }
            set { _settingCommand = value; }
        }

        private RelayCommand _showPercCommand;
        /// <summary>
        /// 根据大小动态加载
        /// </summary>
        public RelayCommand ShowPercCommand
        {
            get { return _showPercCommand ?? new RelayCommand(ShowRangValue); }
            set { _showPercCommand = value; }
        }
        #endregion

        #region 添加指令
        private void AddCmd()
        {
            // Without a selected DP nothing is encoded. Index is computed before the add, so it is
            // the 1-based position the entry will take in DPCmdInfoList.
            if (DPModel.DpCmd == null)
            {
                return;
            }

            DPCmdInfo cmdInfo = new DPCmdInfo()
            {
                Property = DPModel.Property,
                DpCmd = DPModel.DpCmd,
                DpCmdShow = DPModel.DpCmd.Text,
                Index = DPModel.DPCmdInfoList.Count + 1
            };

            try
            {
                // Frame layout: the DP id byte, a type byte, a two-byte big-endian length, then
                // the value bytes. Convert.ToByte throws if the id exceeds 255; the exception is
                // caught below.
                List<byte> cmdData = new List<byte> { Convert.ToByte(DPModel.DpCmd.DataItem.Id) };
                switch (DPModel.DpCmd.DataItem.Type)
                {
                    case "obj":
                        // An obj item whose property type matches none of these cases keeps only
                        // the id byte and is still added to the list.
                        switch (DPModel.DpCmd.DataItem.Property.Type)
                        {
                            // bool, enum and value copy the selected property's FunctionCmd bytes
                            // as the payload. The declared lengths are 1, 1 and 4 bytes; for
                            // value, ShowRangValue builds FunctionCmd as a 4-byte reversed int. A
                            // null Property here throws and is handled by the catch.
                            case "bool":
                                cmdData.Add(0x01);
                                cmdData.Add(0x00);
                                cmdData.Add(0x01);
                                for (int i = 0; i < DPModel.Property.FunctionCmd.Length; i++)
                                {
                                    cmdData.Add(DPModel.Property.FunctionCmd[i]);
                                }
                                break;
                            case "enum":
                                cmdData.Add(0x04);
                                cmdData.Add(0x00);
                                cmdData.Add(0x01);
                                for (int i = 0; i < DPModel.Property.FunctionCmd.Length; i++)
                                {
                                    cmdData.Add(DPModel.Property.FunctionCmd[i]);
                                }
                                break;
                            case "value":
                                cmdData.Add(0x02);
                                cmdData.Add(0x00);
                                cmdData.Add(0x04);
                                for (int i = 0; i < DPModel.Property.FunctionCmd.Length; i++)
                                {
                                    cmdData.Add(DPModel.Property.FunctionCmd[i]);
                                }
                                break;
                            // Bitmap sends only the first byte parsed from the hex text. Empty
                            // text returns early, so nothing is added.
                            case "bitmap":
                                cmdData.Add(0x05);
                                cmdData.Add(0x00);
                                cmdData.Add(0x01);
                                if (string.IsNullOrEmpty(DPModel.TxtCmd))
                                {
                                    return;
                                }

                                cmdData.Add(Function.HexStringToBytes(DPModel.TxtCmd)[0]);
                                break;
                            // The length is split into high and low bytes. For example, 300 UTF-8
                            // bytes give 0x01 and 0x2C (1*256 + 44).
                            case "string":
                                cmdData.Add(0x03);
                                byte[] dpstr = Encoding.UTF8.GetBytes(Convert.ToString(DPModel.TxtCmd));
                                cmdData.Add((byte)(dpstr.Length / 256));
                                cmdData.Add((byte)(dpstr.Length % 256));
                                cmdData.AddRange(dpstr);
                                break;
                        }
                        break;
                    // Whitespace is removed before the hex is parsed. Payloads longer than 128
                    // bytes return without adding an entry.
                    case "raw":
                        cmdData.Add(0x00);
                        byte[] dp = Function.HexStringToBytes(Regex.Replace(DPModel.TxtCmd, @"\s", ""));
                        if (dp.Length > 128)
                        {
                            return;
                        }

                        // GetBytes uses machine byte order. On a little-endian machine, reversing
                        // gives big-endian, and indices 2 and 3 hold the low 16 bits. For example,
                        // length 5 gives {00,00,00,05}, so 00 05 is appended.
                        byte[] id = BitConverter.GetBytes(dp.Length);
                        Array.Reverse(id);
                        for (int i = 2; i < id.Length; i++)
                        {
                            cmdData.Add(id[i]);
                        }

                        cmdData.AddRange(dp);
                        break;
                    // Any other item type adds nothing.
                    default:
                        return;
                }

                // Without a selected property, the typed text is shown in the list instead.
                if (DPModel?.Property != null)
                {
                    cmdInfo.Property = DPModel.Property;
                    cmdInfo.PropertyShow = DPModel.Property.Text;
                }
                else
                {
                    cmdInfo.PropertyShow = DPModel.TxtCmd;
                }

                cmdInfo.DpCmdBytes = cmdData.ToArray();
                DPModel.DPCmdInfoList.Add(cmdInfo);
            }
            catch (Exception ex)
            {
                // Any encoding failure, such as bad hex or a byte overflow, is shown to the user
                // through the common message channel and logged, and no entry is added.
                Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
                CommonPara.Log.Error("添加DP数据失败：" + ex);
            }
        }
        #endregion

        #region 清除指令
        private void CleanCmd()
        {
            // Clears the same collection instance, so bindings and any receiver still holding it
            // see the change.
            DPModel.DPCmdInfoList.Clear();
        }
        #endregion

        #region 上报指令
        private void ReportCmd()
        {
            // An empty list sends the localized PlsAddCmd prompt instead of reporting.
            if (DPModel == null || DPModel.DPCmdInfoList == null || DPModel.DPCmdInfoList.Count <= 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["PlsAddCmd"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            // For record-type DPs, the use type set by SetSelectType picks the variant. A use type
            // not listed here sends nothing.
            if (DPModel.DpType.Key == DpDataType.Record)
            {
                if (dpUseType == DpUseType.ZigBeeApartmentDoorLock)
                {
                    SendZigBeeApartmentDoorLockDp();
                }
                else if (dpUseType == DpUseType.WiFiDoorLock)
                {
                    SendWiFiDoorLockDp();
                }
                else if (dpUseType == DpUseType.BleDoorLock)
                {
                    SendBleDoorLockDp();
                }
                else if (dpUseType == DpUseType.WiFiLowPower)
                {
                    SendWiFiLowPowerDp();
                }
                else if (dpUseType == DpUseType.NB)
                {
                    SendNBDp();
                }
                else if (dpUseType == DpUseType.BleSinglePoint)
                {
                    SendBleDoorLockDp();
                }
                else if (dpUseType == DpUseType.Gateway)
                {
                    SendGatewayDp();
                }
            }
            else
            {
                // Non-record DPs go out with the device id when one is selected. Otherwise the
                // bare command list is sent on the Name + "ReportCmd" token instead of
                // "ReportExCmd".
                if (DPModel.DevId != null)
                {
                    SendHaveDevDp();
                }
                else
                {
                    // The DPCmdInfoList instance itself is sent, not a copy.
                    Messenger.Default.Send(DPModel.DPCmdInfoList, Name + "ReportCmd");
                }
            }
        }

        /// <summary>
        /// 发送ZigBee门锁DP
        /// </summary>
        private void SendZigBeeApartmentDoorLockDp()
        {
            ReportDpInfo<DpTimeType> reportInfo = new ReportDpInfo<DpTimeType>();
            reportInfo.DataType = DPModel.DpType.Key;
            reportInfo.TimeType = DPModel.TimeType.Key;
            // Every Send method passes the shared list instance and the currently selected
            // time-type Key on the Name + "ReportExCmd" token; receivers tell the variants apart
            // by the generic argument of ReportDpInfo.
            reportInfo.DPCmdInfoList = DPModel.DPCmdInfoList;
            Messenger.Default.Send(reportInfo, Name + "ReportExCmd");
        }

        /// <summary>
        /// 发送WiFi门锁DP
        /// </summary>
        private void SendWiFiDoorLockDp()
        {
            ReportDpInfo<WiFiDoorLockDpTimeType> reportInfo = new ReportDpInfo<WiFiDoorLockDpTimeType>();
            reportInfo.DataType = DPModel.DpType.Key;
            reportInfo.TimeType = DPModel.WiFiDoorLockTimeType.Key;
            reportInfo.DPCmdInfoList = DPModel.DPCmdInfoList;
            Messenger.Default.Send(reportInfo, Name + "ReportExCmd");
        }

        /// <summary>
        /// 发送Ble门锁DP
        /// </summary>
        private void SendBleDoorLockDp()
        {
            ReportDpInfo<BleDoorLockDpTimeType> reportInfo = new ReportDpInfo<BleDoorLockDpTimeType>();
            reportInfo.DataType = DPModel.DpType.Key;
            reportInfo.TimeType = DPModel.BleDoorLockTimeType.Key;
            reportInfo.DPCmdInfoList = DPModel.DPCmdInfoList;
            Messenger.Default.Send(reportInfo, Name + "ReportExCmd");
        }

        /// <summary>
        /// 发送WiFi低功耗DP
        /// </summary>
        private void SendWiFiLowPowerDp()
        {
            ReportDpInfo<WiFiLowPowerDpTimeType> reportInfo = new ReportDpInfo<WiFiLowPowerDpTimeType>();
            reportInfo.DataType = DPModel.DpType.Key;
            reportInfo.TimeType = DPModel.WiFiLowPowerTimeType.Key;
            reportInfo.DPCmdInfoList = DPModel.DPCmdInfoList;
            Messenger.Default.Send(reportInfo, Name + "ReportExCmd");
        }

        /// <summary>
        /// 发送NBDp
        /// </summary>
        private void SendNBDp()
        {
            // NB has no time-type list, so only the data type and commands are filled.
            ReportDpInfo<int> reportInfo = new ReportDpInfo<int>();
            reportInfo.DataType = DPModel.DpType.Key;
            reportInfo.DPCmdInfoList = DPModel.DPCmdInfoList;
            Messenger.Default.Send(reportInfo, Name + "ReportExCmd");
        }

        /// <summary>
        /// 发送GatewayDp
        /// </summary>
        private void SendGatewayDp()
        {
            ReportDpInfo<GatewayDpTimeType> reportInfo = new ReportDpInfo<GatewayDpTimeType>();
            reportInfo.DataType = DPModel.DpType.Key;
            // The device id is optional here and may be sent as null.
            reportInfo.DevId = DPModel.DevId?.Key;
            reportInfo.TimeType = DPModel.GatewayTimeType.Key;
            reportInfo.DPCmdInfoList = DPModel.DPCmdInfoList;
            Messenger.Default.Send(reportInfo, Name + "ReportExCmd");
        }

        /// <summary>
        /// 发送有DevID的Dp
        /// </summary>
        private void SendHaveDevDp()
        {
            // Used only for non-record DPs. DataType and TimeType are not set, so they keep their
            // default values.
            ReportDpInfo<GatewayDpTimeType> reportInfo = new ReportDpInfo<GatewayDpTimeType>();
            reportInfo.DevId = DPModel.DevId.Key;
            reportInfo.DPCmdInfoList = DPModel.DPCmdInfoList;
            Messenger.Default.Send(reportInfo, Name + "ReportExCmd");
        }
        #endregion

        #region 根据值大小动态展示
        /// <summary>
        /// 根据前段传过来的值大小,如果传过来的大于当前值则继续叠加1000个点的数据
        /// </summary>
        private void ShowRangValue()
        {
            // Requires a non-empty PropertyList whose last text ends with the unit suffix. The
            // number before the unit is the last value shown, and its Key plus one becomes the
            // first key of the next page.
            string tmpDataStr = DPModel.PropertyList[DPModel.PropertyList.Count - 1].Text;
            int iTmpDataValue = int.Parse(tmpDataStr.Substring(0, tmpDataStr.Length - DPModel.DpCmd.DataItem.Property.Unit.Length));
            int upIndex = DPModel.PropertyList[DPModel.PropertyList.Count - 1].Key + 1;//上次的下标

            // The list is cleared before the new page is built, so the UI only ever holds one
            // page.
            DPModel.PropertyList.Clear();
            // Once the last page has reached Max, or no further step fits within Max, the list
            // wraps back to the first page starting at Min.
            if (iTmpDataValue + DPModel.DpCmd.DataItem.Property.Step > DPModel.DpCmd.DataItem.Property.Max)
            {
                iTmpDataValue = 0;
                upIndex = 0;
                // On wrap, keys restart at 0 and values run Min, Min+Step and so on for a full
                // page. There is no Max check inside this loop.
                for (int i = 0; i < this.EveryShowNum; i++)
                {
                    iTmpDataValue = DPModel.DpCmd.DataItem.Property.Min + i * DPModel.DpCmd.DataItem.Property.Step;
                    // FunctionCmd holds the value as a reversed int, which is 4 big-endian bytes
                    // on a little-endian machine; this matches the 4-byte length AddCmd writes for
                    // "value".
                    ComboboxInfoModel_DP tmpInfo = new ComboboxInfoModel_DP() { Key = upIndex++, Text = iTmpDataValue + DPModel.DpCmd.DataItem.Property.Unit, FunctionCmd = BitConverter.GetBytes(iTmpDataValue) };
                    Array.Reverse(tmpInfo.FunctionCmd);
                    DPModel.PropertyList.Add(tmpInfo);
                }

                // The percentage uses the last value generated. Example: with Min 0, Max 100000
                // and Step 1, the wrapped page ends at 999, giving (999/100000)*100 = 0.999, which
                // truncates to 0%.
                DPModel.ShowPercentage = SingletonInfo.GetInstance().globalresdic["ShowPercentage"].ToString() + (int)(((iTmpDataValue - DPModel.DpCmd.DataItem.Property.Min) / (double)(DPModel.DpCmd.DataItem.Property.Max - DPModel.DpCmd.DataItem.Property.Min)) * 100) + "%";
                if (DPModel.PropertyList.Count > 0)
                {
                    DPModel.Property = DPModel.PropertyList[0];
                }
                return;
            }

            // Continues from the last shown value. Example: with Min 0, Max 100000 and Step 1, if
            // the last shown value is 999 with Key 999, the page holds 1000 to 1999 with keys 1000
            // to 1999.
            for (int i = 0; i < this.EveryShowNum; i++)
            {
                iTmpDataValue = iTmpDataValue + DPModel.DpCmd.DataItem.Property.Step;
                if (iTmpDataValue > DPModel.DpCmd.DataItem.Property.Max)
                {
                    // Max is recorded so that the percentage reads 100% on the final page. The
                    // next call then wraps to the first page.
                    iTmpDataValue = DPModel.DpCmd.DataItem.Property.Max;
                    break;
                }

                ComboboxInfoModel_DP tmpInfo = new ComboboxInfoModel_DP() { Key = upIndex++, Text = iTmpDataValue + DPModel.DpCmd.DataItem.Property.Unit, FunctionCmd = BitConverter.GetBytes(iTmpDataValue) };
                Array.Reverse(tmpInfo.FunctionCmd);
                DPModel.PropertyList.Add(tmpInfo);
            }

            // The first entry of the new page becomes the selected property, so AddCmd encodes a
            // value from the visible page.
            if (DPModel.PropertyList.Count > 0)
            {
                DPModel.Property = DPModel.PropertyList[0];
            }

            // Continuing the example, the page ending at 1999 gives (1999/100000)*100 = 1.999,
            // which truncates to 1%. If the loop stopped at Max, the result is 100%.
            DPModel.ShowPercentage = SingletonInfo.GetInstance().globalresdic["ShowPercentage"].ToString() + (int)(((iTmpDataValue - DPModel.DpCmd.DataItem.Property.Min) / (double)(DPModel.DpCmd.DataItem.Property.Max - DPModel.DpCmd.DataItem.Property.Min)) * 100) + "%";
        }
        #endregion

        #region 设置数据
        /// <summary>
        /// 设置数据
        /// </summary>
        private void Setting()
        {

        }
        #endregion
    }
}
