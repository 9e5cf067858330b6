/*
 * Builds an editable list of data points from a DpModel and, on request, encodes the chosen values
 * into byte arrays, both over the MVVM Light messenger under tokens derived from the control's
 * Name. InitDpInfo turns each point of the model into a DataPointListItem. The Type helpers fill
 * combo-box choices for bool, value and enum points and give text boxes to bitmap, string and raw
 * ones. SendDpInfo walks the items and GetDpValue encodes each as id, type, two-byte length and
 * value. The arrays are sent back under Name plus "_RetData".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.View.Windows;
using DebugHelper.Common.ViewModel;
using GalaSoft.MvvmLight.Messaging;

namespace DebugHelper.Common.View.Controls
{
    /// <summary>
    /// DataPointListUC.xaml 的交互逻辑
    /// </summary>
    public partial class DataPointListUC : UserControl
    {
        /// <summary>
        /// Guards the messenger registration so repeated Loaded events don't subscribe twice; the
        /// tokens use Name as it is at first load.
        /// </summary>
        private bool isFirst = true;
        public DataPointListUC()
        {
            InitializeComponent();

            DataContext = new DataPointListViewModel();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (isFirst)
            {
                Messenger.Default.Register<DpModel>(this, Name, (msg) =>
                {
                    InitDpInfo(msg);
                });

                Messenger.Default.Register<List<int>>(this, Name + "_GetData", (msg) =>
                {
                    SendDpInfo(msg);
                });

                isFirst = false;
            }
        }

        private void SendDpInfo(List<int> msg)
        {
            Dispatcher.Invoke(() =>
            {
                var data = DataContext as DataPointListViewModel;

                var dpList = new List<byte[]>();
                // A null or empty id list means every item. Otherwise only items whose DpItem.Id
                // appears in the list are encoded, in the order of the item list rather than of
                // the ids.
                if (msg == null || msg.Count <= 0)
                {
                    data.DPModel.DpCmdList.Cast<DataPointListItem>().ToList().ForEach(p =>
                    {
                        GetDpValue(p, dpList);
                    });
                }
                else
                {
                    data.DPModel.DpCmdList.Cast<DataPointListItem>().ToList().ForEach(p =>
                    {
                        if (msg.IndexOf(p.DpItem.Id) != -1)
                        {
                            GetDpValue(p, dpList);
                        }
                    });
                }

                // Items that GetDpValue skips or fails on are absent, so the reply can hold fewer
                // arrays than were asked for; it is sent synchronously inside the UI-thread call.
                Messenger.Default.Send(dpList, Name + "_RetData");
            });
        }

        /// <summary>
        /// Appends one encoded array per item to dpList, or nothing when the text is empty, the raw
        /// value is too long or an exception occurs. arrList is local, so bytes added before an
        /// early return are discarded.
        /// </summary>
        private void GetDpValue(DataPointListItem item, List<byte[]> dpList)
        {
            var arrList = new List<byte>();

            try
            {
                // DP ID
                arrList.Add((byte)item.DpItem.Id);
                // The id byte above keeps only the low 8 bits of Id. Points whose Type is neither
                // obj nor raw, or whose property type is unknown, are sent as that single byte.
                if (item.DpItem.Type == "obj")
                {
                    // 数据类型 + 长度 + 值
                    switch (item.DpItem.Property.Type)
                    {
                        case "bool":
                            {
                                // Worked example: a bool set to On (key 1) for point 5 encodes as
                                // 5, 1, 0, 1, 1.
                                arrList.Add((byte)1);
                                arrList.Add((byte)0);
                                arrList.Add((byte)1);
                                arrList.Add((byte)item.DpValue.Key);
                                break;
                            }
                        case "enum":
                            {
                                arrList.Add((byte)4);
                                arrList.Add((byte)0);
                                arrList.Add((byte)1);
                                arrList.Add((byte)item.DpValue.Key);
                                break;
                            }
                        case "value":
                            {
                                // The length is fixed at 4 while the value bytes come from
                                // Function.Int32toByte, so the two must agree.
                                arrList.Add((byte)2);
                                arrList.Add((byte)0);
                                arrList.Add((byte)4);
                                arrList.AddRange(Function.Int32toByte(item.DpValue.Key));
                                break;
                            }
                        case "bitmap":
                            {
                                arrList.Add((byte)5);
                                arrList.Add((byte)0);
                                arrList.Add((byte)1);
                                // An empty bitmap text drops the whole point; otherwise only the
                                // first parsed byte is sent, whatever the text's length.
                                if (string.IsNullOrEmpty(item.DpText))
                                    return;

                                arrList.Add((Function.HexStringToBytes(item.DpText))[0]);
                                break;
                            }
                        case "string":
                            {
                                if (string.IsNullOrEmpty(item.DpText))
                                    return;

                                arrList.Add((byte)3);
                                var strArr = Encoding.UTF8.GetBytes(item.DpText);
                                // The UTF-8 byte length, not the character count, is split into a
                                // high and a low byte: 300 bytes give 1 and 44. The two bytes hold
                                // at most 65535.
                                arrList.Add((byte)(strArr.Length / 256));
                                arrList.Add((byte)(strArr.Length % 256));
                                arrList.AddRange(strArr);
                                break;
                            }
                        default:
                            break;
                    }
                }
                else if (item.DpItem.Type == "raw")
                {
                    if (string.IsNullOrEmpty(item.DpText))
                        return;

                    // Whitespace is stripped so hex typed with spaces or line breaks parses as one
                    // run.
                    var strValue = Regex.Replace(item.DpText, @"\s", "");
                    var arr = Function.HexStringToBytes(strValue);
                    if (arr.Length > 128)
                    {
                        CommonPara.Log.Info($"DP列表控件-DP：{item.DpCmdName}的值长度超过128，不合法");
                        return;
                    }

                    arrList.Add((byte)0);

                    // GetBytes follows the host byte order. On a little-endian host the reverse
                    // gives big-endian, and indexes 2 and 3 are the low two bytes, so a 100-byte
                    // value adds 0 and 100.
                    var lenArr = BitConverter.GetBytes(arr.Length);
                    Array.Reverse(lenArr);
                    for (int i = 2; i < lenArr.Length; i++)
                    {
                        arrList.Add(lenArr[i]);
                    }

                    arrList.AddRange(arr);
                }

                dpList.Add(arrList.ToArray());
            }
            catch (Exception ex)
            {
                // Any failure, such as a null Property, is logged and shown through the common
                // message channel. Only this item is lost, and the caller's loop goes on.
                CommonPara.Log.Error($"DP列表控件-获取DP：{item.DpCmdName}的值失败：{ex.Message}");
                Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
            }
        }

        private void InitDpInfo(DpModel model)
        {
            var data = this.DataContext as DataPointListViewModel;
            // An existing collection is cleared rather than replaced, so bindings to it stay
            // attached and see the change.
            if (data.DPModel.DpCmdList == null)
            {
                data.DPModel.DpCmdList = new System.Collections.ObjectModel.ObservableCollection<DataPointListItem>();
            }
            else
            {
                data.DPModel.DpCmdList.Clear();
            }

            var index = 0;
            model.Dp_Data?.ForEach(p =>
            {
                DataPointListItem dp = null;
                if (p.Type == "obj")
                {
                    switch (p.Property.Type)
                    {
                        case "bool":
                            dp = TypeBool();
                            break;
                        case "value":
                            dp = TypeValue(p);
                            break;
                        case "enum":
                            dp = TypeEnum(p);
                            break;
                        case "bitmap":
                            dp = TypeBitMap();
                            break;
                        case "string":
                            dp = TypeString();
                            break;
                        default:
                            break;
                    }
                }
                else if (p.Type == "raw")
                {
                    dp = new DataPointListItem();
                    dp.IsTextBox = true;
                }

                // Points the helpers reject come back null and are left out. index counts only
                // added items, so numbering runs 1, 2, 3 without gaps.
                if (dp != null)
                {
                    dp.DpItem = p;
                    dp.DpIndex = (++index).ToString();
                    dp.DpCmdName = p.Name;
                    data.DPModel.DpCmdList.Add(dp);
                }
            });
        }

        /// <summary>
        /// Offers On (key 1) and Off (key 0), with On preselected; the key is what GetDpValue sends
        /// as the value byte.
        /// </summary>
        private DataPointListItem TypeBool()
        {
            var dp = new DataPointListItem()
            {
                DpValueList = new System.Collections.ObjectModel.ObservableCollection<ComboBoxInfoModel<int>>(),
                IsComboBox = true,
            };

            var item1 = new ComboBoxInfoModel<int>()
            {
                Key = 1,
                DisplayName = "On",
            };
            var item2 = new ComboBoxInfoModel<int>()
            {
                Key = 0,
                DisplayName = "Off",
            };

            dp.DpValueList.Add(item1);
            dp.DpValueList.Add(item2);
            dp.DpValue = item1;

            return dp;
        }

        private DataPointListItem TypeValue(DpDataItem dp)
        {
            if (dp.Property == null)
                return null;

            var item = new DataPointListItem()
            {
                DpValueList = new System.Collections.ObjectModel.ObservableCollection<ComboBoxInfoModel<int>>(),
                IsComboBox = true,
            };

            // Runs from Min to Max inclusive in Step increments: Min 0, Max 10, Step 5 and unit
            // "%" give 0%, 5% and 10%. Step must be positive for the loop to end. With Min above
            // Max the list is empty and no value is preselected.
            for (int i = dp.Property.Min; i <= dp.Property.Max; i += dp.Property.Step)
            {
                var info = new ComboBoxInfoModel<int>()
                {
                    Key = i,
                    DisplayName = i + dp.Property.Unit,
                };

                item.DpValueList.Add(info);
            }

            if (item.DpValueList.Count > 0)
                item.DpValue = item.DpValueList[0];

            return item;
        }

        private DataPointListItem TypeEnum(DpDataItem dp)
        {
            if (dp.Property.Range == null)
                return null;

            var item = new DataPointListItem()
            {
                DpValueList = new System.Collections.ObjectModel.ObservableCollection<ComboBoxInfoModel<int>>(),
                IsComboBox = true,
            };

            // Each option's key is its position in Range, which is the number GetDpValue sends as
            // one byte, not the label.
            for (int i = 0; i < dp.Property.Range.Count; i++)
            {
                var info = new ComboBoxInfoModel<int>()
                {
                    Key = i,
                    DisplayName = dp.Property.Range[i],
                };

                item.DpValueList.Add(info);
            }

            if (item.DpValueList.Count > 0)
                item.DpValue = item.DpValueList[0];

            return item;
        }

        /// <summary>
        /// Bitmap and string points are edited as text; GetDpValue reads bitmap text as hex and
        /// encodes string text as UTF-8.
        /// </summary>
        private DataPointListItem TypeBitMap()
        {
            return new DataPointListItem()
            {
                IsTextBox = true,
            };
        }

        private DataPointListItem TypeString()
        {
            return new DataPointListItem()
            {
                IsTextBox = true,
            };
        }
    }
}
