/*
 * Builds data-point command frames from the user's choices, keeps them in a list and hands that
 * list to other parts of the program through the MVVM Light Messenger. AddCmd turns the selected
 * DpCmd, plus either the chosen Property or the typed TxtCmd, into a byte array and appends it to
 * DPCmdInfoList. CleanCmd empties that list and ReportCmd sends it. ShowRangValue pages through a
 * numeric property's range in blocks of EveryShowNum values, refilling PropertyList and the
 * ShowPercentage text. Input errors are reported as localized text from globalresdic, sent on the
 * SendCommonMessageShow token.
 */
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using GalaSoft.MvvmLight;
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
    public class DataPointExViewModel:ViewModelBase
    {
        /// <summary>
        /// Prefix of the Messenger token used by ReportCmd; a receiver must register for Name
        /// followed by ReportCmd to get this instance's commands.
        /// </summary>
        public string Name;
        private DataPointExModel _dataPointModel;

        public DataPointExModel DPModel
        {
            get { return _dataPointModel; }
            set { _dataPointModel = value;RaisePropertyChanged(()=> DPModel); }
        }

        private RelayCommand _addCmdCommand;
        private RelayCommand _CleanCmdCommand;
        private RelayCommand _reportCmdCommand;
        private RelayCommand _showPercCommand;

        /// <summary>
        /// Page size for ShowRangValue: each call adds at most this many values to PropertyList.
        /// </summary>
        public readonly int EveryShowNum = 1000;
        public DataPointExViewModel()
        {

            DPModel = new DataPointExModel
            {
                DpCmdList = new ObservableCollection<ComboboxInfoModel_DP>(),
                PropertyList = new ObservableCollection<ComboboxInfoModel_DP>(),
                DPCmdInfoList = new ObservableCollection<DPCmdInfo>()
            };
        }
        /// <summary>
        /// Addcmd按钮事件 增加指令
        /// </summary>
        public RelayCommand AddCmdCommand
        {
            // While no command has been assigned, each read returns a new RelayCommand bound to
            // AddCmd; the three commands below follow the same pattern.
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
        /// <summary>
        /// Clean按钮事件 清理指令
        /// </summary>
        public RelayCommand CleanCmdCommand
        {
            get
            {
                if (_CleanCmdCommand == null)
                {
                    return new RelayCommand(CleanCmd);
                }
                return _CleanCmdCommand;
            }

            set { _CleanCmdCommand = value; }
        }
        /// <summary>
        /// report按钮事件 下发指令
        /// </summary>
        public RelayCommand ReportCmdCommand
        {
            get
            {
                if (_reportCmdCommand == null)
                {
                    return new RelayCommand(ReportCmd);
                }
                return _reportCmdCommand;
            }

            set { _reportCmdCommand = value; }
        }

        public RelayCommand ShowPercCommand
        {
            get
            {
                if (_showPercCommand == null)
                {
                    return new RelayCommand(ShowRangValue);
                }
                return _showPercCommand;
            }

            set { _showPercCommand = value; }
        }




        /// <summary>
        /// Frame layout: the data-point Id byte, a type byte, two length bytes with the high byte
        /// first, then the payload. For example, raw input 0A 1B on Id 3 gives 03 00 00 02 followed
        /// by the bytes from GetComByte. Any failed check returns before anything is added, leaving
        /// DPCmdInfoList unchanged.
        /// </summary>
        private void AddCmd()
        {
            if (DPModel.DpCmd==null)
            {
                return;
            }

            // Index is the 1-based position the entry will take, computed before it is added.
            DPCmdInfo dPCmdInfo = new DPCmdInfo()
            {
                Property = DPModel.Property,
                DpCmd = DPModel.DpCmd,
                DpCmdShow = DPModel.DpCmd.Text,
                Index = DPModel.DPCmdInfoList.Count +1
            };
           
            List<byte> dpCmdList = new List<byte>();
            dpCmdList.Add(Convert.ToByte(DPModel.DpCmd.DataItem.Id));
            if (DPModel.DpCmd.DataItem.Type == "obj")
            {
                switch (DPModel.DpCmd.DataItem.Property.Type)
                {
                    // Fixed-size types write their own length, 1 for bool and enum and 4 for
                    // value, and their payload is the selected property's FunctionCmd bytes; for
                    // value entries paged in by ShowRangValue, those are four bytes.
                    case "bool"://Bol(1)
                        if (DPModel.Property == null) return;
                        dpCmdList.Add(1);
                        dpCmdList.Add(0);
                        dpCmdList.Add(1);
                        foreach (var item in DPModel.Property.FunctionCmd)
                        {
                            dpCmdList.Add(item);
                        }
                        break;
                    case "enum"://Enum(4)
                        if (DPModel.Property == null) return;
                        dpCmdList.Add(4);
                        dpCmdList.Add(0);
                        dpCmdList.Add(1);
                        foreach (var item in DPModel.Property.FunctionCmd)
                        {
                            dpCmdList.Add(item);
                        }
                        break;
                    case "value"://Value(2)
                        if (DPModel.Property == null) return;
                        dpCmdList.Add(2);
                        dpCmdList.Add(0);
                        dpCmdList.Add(4);
                        foreach (var item in DPModel.Property.FunctionCmd)
                        {
                            dpCmdList.Add(item);
                        }
                        break;
                    case "bitmap"://Bitmap(5)
                        if (!IsValidCmd(DPModel.TxtCmd)) return;
                        dpCmdList.Add(5);
                        // The length is the number of hex byte tokens, one more than the count of
                        // spaces; IsValidCmd has already required single spaces between two-digit
                        // pairs.
                        int len = Function.SubstringCount(DPModel.TxtCmd," ") + 1;
                        // Elements 1 and 0 of GetBytes are written, which on a little-endian
                        // machine is the high byte and then the low byte of the lower 16 bits, so
                        // only lengths up to 65535 fit.
                        byte[] lenbyte = BitConverter.GetBytes(len);
                        dpCmdList.Add(lenbyte[1]);
                        dpCmdList.Add(lenbyte[0]);
                        byte[] pDataByte = Function.GetComByte(DPModel.TxtCmd, len);
                        dpCmdList.AddRange(pDataByte);
                        break;
                    case "string"://String(3)
                        // Text is sent as UTF-8 with no hex check, and its length counts encoded
                        // bytes, so a character that takes two bytes in UTF-8 counts as 2.
                        dpCmdList.Add(3);
                        byte[] data = Encoding.UTF8.GetBytes(DPModel.TxtCmd);
                        byte[] lenbyteString = BitConverter.GetBytes(data.Length);
                        dpCmdList.Add(lenbyteString[1]);
                        dpCmdList.Add(lenbyteString[0]);
                        dpCmdList.AddRange(data);
                        break;
                    default:
                        Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["DataTypeErr"].ToString(), MessengerCmd.SendCommonMessageShow);
                        return;
                }

            }else if (DPModel.DpCmd.DataItem.Type=="raw")
            {
                // Raw data uses type byte 0 and the same hex-text encoding as bitmap.
                if (!IsValidCmd(DPModel.TxtCmd)) return;
                dpCmdList.Add(0);
                int len = Function.SubstringCount(DPModel.TxtCmd," ") + 1;
                byte[] lenbyte = BitConverter.GetBytes(len);
                dpCmdList.Add(lenbyte[1]);
                dpCmdList.Add(lenbyte[0]);
                byte[] pDataByte = Function.GetComByte(DPModel.TxtCmd, len);
                dpCmdList.AddRange(pDataByte);
            }
            else
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["DataTypeErr"].ToString(),MessengerCmd.SendCommonMessageShow);
                return;
            }

            // The list shows the chosen property's text, or the typed text when no property is
            // selected.
            if (DPModel?.Property != null)
            {
                dPCmdInfo.Property = DPModel.Property;
                dPCmdInfo.PropertyShow = DPModel.Property.Text;
            }
            else
            {
                dPCmdInfo.PropertyShow = DPModel.TxtCmd;
            }

            dPCmdInfo.DpCmdBytes = dpCmdList.ToArray();
            DPModel.DPCmdInfoList.Add(dPCmdInfo);
        }
        /// <summary>
        /// Accepts only hex digits and spaces in the form XX XX ... XX, that is 3n+2 characters
        /// with exactly n spaces. For example, 0A 1B has length 5, and (5-2)/3 = 1 matches its one
        /// space, so it passes; 0A1B has length 4 and (4-2)%3 = 2, so it fails. Empty input fails
        /// with no message.
        /// </summary>
        private bool IsValidCmd(string val)
        {
            if (string.IsNullOrEmpty(val))
            {
                return false;
            }

            Regex regex = new Regex(@"^[A-Fa-f0-9 ]+$");
            if (!regex.IsMatch(val))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["PlsInputEff"].ToString(), MessengerCmd.SendCommonMessageShow);
                return false;
            }

            if (val.Length < 2 || (val.Length - 2) / 3 != Function.SubstringCount(val, " ") ||
                (val.Length - 2) % 3 != 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["PlsInputEff"].ToString(), MessengerCmd.SendCommonMessageShow);
                return false;
            }

            return true;
        }
        private void CleanCmd()
        {
            DPModel.DPCmdInfoList.Clear();
        }
        /// <summary>
        /// The list object itself is sent, so a receiver sees any later Add or Clean on it.
        /// </summary>
        private void ReportCmd()
        {
            if (DPModel.DPCmdInfoList == null || DPModel.DPCmdInfoList.Count <= 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["PlsAddCmd"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            Messenger.Default.Send(DPModel.DPCmdInfoList, Name + "ReportCmd");
        }

        private void ShowRangValue()
        {
            // Needs a non-empty PropertyList whose last entry's Text ends with the unit; stripping
            // the unit leaves the last value shown, from which the next page starts.
            string valStr = DPModel.PropertyList[DPModel.PropertyList.Count-1].Text;
            int val = int.Parse(valStr.Substring(0, valStr.Length - DPModel.DpCmd.DataItem.Property.Unit.Length));
            // Keys carry on from the last entry so they stay unique across pages; the wrap branch
            // restarts them at 0.
            int list = DPModel.PropertyList[DPModel.PropertyList.Count - 1].Key+1;
            DPModel.PropertyList.Clear();
            // Once no further step fits within Max the page starts again from Min; for example Min 0, Step 1 gives 0 to 999.
            if (val + DPModel.DpCmd.DataItem.Property.Step > DPModel.DpCmd.DataItem.Property.Max)
            {
                val = 0;
                list = 0;
                for (int i = 0; i < EveryShowNum; i++)
                {
                    // The paging button shows only for ranges of at least 1000 steps, so this page
                    // stays within Max.
                    val = DPModel.DpCmd.DataItem.Property.Min + i * DPModel.DpCmd.DataItem.Property.Step;
                    var model = new ComboboxInfoModel_DP()
                    {
                        Key = list++,
                        Text = val + DPModel.DpCmd.DataItem.Property.Unit,
                        FunctionCmd = BitConverter.GetBytes(val)
                    };
                    // Reversing BitConverter's order puts the most significant byte first on a
                    // little-endian machine, giving the four bytes that the value frame declares.
                    Array.Reverse(model.FunctionCmd);
                    DPModel.PropertyList.Add(model);
                }
                // The percentage uses the page's last value, truncated: Min 0, Max 5000 and Step 1
                // give 999/5000, shown as 19%.
                DPModel.ShowPercentage = SingletonInfo.GetInstance().globalresdic["ShowPercentage"].ToString()+(int)((val - DPModel.DpCmd.DataItem.Property.Min) * 1.0/ (DPModel.DpCmd.DataItem.Property.Max - DPModel.DpCmd.DataItem.Property.Min)*100)+"%";
                if (DPModel.PropertyList.Count > 0)
                {
                    DPModel.Property = DPModel.PropertyList[0];
                }
                return;
            }
            for (int i = 0; i < EveryShowNum; i++)
            {
                // Values start one Step after the last shown value: with Max 1500, Step 1 and a
                // last value of 999, this page holds 1000 to 1500, 501 entries.
                val = val + DPModel.DpCmd.DataItem.Property.Step;
                // At Max the page stops and ends short, so the next call finds no further step and
                // starts again from Min.
                if (val > DPModel.DpCmd.DataItem.Property.Max)
                {
                    // Clamping to Max makes the percentage below read 100% on the final page.
                    val = DPModel.DpCmd.DataItem.Property.Max;
                    break;
                }
                var model = new ComboboxInfoModel_DP()
                {
                    Key = list++,
                    Text = val + DPModel.DpCmd.DataItem.Property.Unit,
                    FunctionCmd = BitConverter.GetBytes(val)
                };
                Array.Reverse(model.FunctionCmd);
                DPModel.PropertyList.Add(model);
            }

            // The first entry of the new page becomes the selected property.
            if (DPModel.PropertyList.Count >0)
            {
                DPModel.Property = DPModel.PropertyList[0];
            }
            DPModel.ShowPercentage = SingletonInfo.GetInstance().globalresdic["ShowPercentage"].ToString()+(int)((val - DPModel.DpCmd.DataItem.Property.Min) * 1.0 / (DPModel.DpCmd.DataItem.Property.Max - DPModel.DpCmd.DataItem.Property.Min) * 100)+"%";
        }
    }
}
