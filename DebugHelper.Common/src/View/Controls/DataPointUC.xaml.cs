/*
 * Drives a data-point picker control: it receives data-point definitions through the MvvmLight
 * messenger, filters them by direction, and fills the view model's command and value lists that
 * the XAML binds to. Messages under the control's Name carry one product's data points. Messages
 * under Name + "_Dev" carry one or many sub-devices, whose data points are cached in dpCacheList
 * and kept in the same order as DevIdList in the view model. Choosing a data point builds its
 * value choices by type, and choosing a sub-device reloads the points from the cache. Messenger
 * registration waits for the first Loaded event, because the tokens are built from Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.ViewModel;
using GalaSoft.MvvmLight.Messaging;

namespace DebugHelper.Common.View.Controls
{
    /// <summary>
    /// DataPointUC.xaml 的交互逻辑
    /// </summary>
    public partial class DataPointUC
    {
        /// <summary>
        /// Defaults to DpUseType.Default, for which the change callback returns before touching any
        /// element, so the time-type controls keep whatever visibility the XAML gives them.
        /// </summary>
        public static readonly DependencyProperty DpUseTypeProperty =
            DependencyProperty.Register("DpUseType", typeof(DpUseType), typeof(DataPointUC),
                new PropertyMetadata(DpUseType.Default, DpUseTypePropertyChangedCallback));

        public DpUseType DpUseType
        {
            get => (DpUseType) GetValue(DpUseTypeProperty);
            set => SetValue(DpUseTypeProperty, value);
        }

        /// <summary>
        /// Shows the data-point type selector and the time-type label, then the time-type box that
        /// belongs to the chosen use type, and finally lets the view model pick its type list. It
        /// does nothing unless DataContext is a DataPointViewModel, which the constructor sets
        /// before any XAML value can arrive through a binding.
        /// </summary>
        private static void DpUseTypePropertyChangedCallback(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is DataPointUC control)) return;
            if (!(control.DataContext is DataPointViewModel vm)) return;

            // Returning here also skips SetSelectType, so the view model keeps its own default
            // selection.
            if (control.DpUseType == DpUseType.Default) return;

            control.DpTypeBlock.Visibility = Visibility.Visible;
            control.DpTypeBox.Visibility = Visibility.Visible;
            control.TimeTypeBlock.Visibility = Visibility.Visible;

            if (control.DpUseType == DpUseType.ZigBeeApartmentDoorLock)
            {
                control.TimeTypeBox.Visibility = Visibility.Visible;
            }
            else if (control.DpUseType == DpUseType.WiFiDoorLock)
            {
                control.WiFiDoorLockTimeTypeBox.Visibility = Visibility.Visible;
            }
            else if (control.DpUseType == DpUseType.BleDoorLock)
            {
                control.BleDoorLockTimeTypeBox.Visibility = Visibility.Visible;
            }
            else if (control.DpUseType == DpUseType.BleSinglePoint)
            {
                // BleSinglePoint shares the box used for BLE door locks.
                control.BleDoorLockTimeTypeBox.Visibility = Visibility.Visible;
            }
            else if (control.DpUseType == DpUseType.WiFiLowPower)
            {
                control.WiFiLowPowerTimeTypeBox.Visibility = Visibility.Visible;
            }
            else if (control.DpUseType == DpUseType.NB)
            {
                // NB is the only use type that hides the time-type label again, and it shows no
                // time-type box.
                control.TimeTypeBlock.Visibility = Visibility.Collapsed;

            }
            else if (control.DpUseType == DpUseType.Gateway)
            {
                control.GatewayTimeTypeBox.Visibility = Visibility.Visible;
            }

            // Called after the visibility changes and passed the current DPModel, so the view
            // model updates the lists that the now-visible boxes bind to.
            vm.SetSelectType(control.DpUseType, vm.DPModel);
        }

        public static readonly DependencyProperty IsDownProperty =
            DependencyProperty.Register("IsDown", typeof(bool), typeof(DataPointUC),
                new PropertyMetadata(false, IsDownPropertyChangedCallback));

        public bool IsDown
        {
            get => (bool) GetValue(IsDownProperty);
            set => SetValue(IsDownProperty, value);
        }

        /// <summary>
        /// Only a change to true has an effect: it swaps the report button for the send-down
        /// button. InitDpInfo also reads IsDown to decide which data points are listed.
        /// </summary>
        private static void IsDownPropertyChangedCallback(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is DataPointUC control)) return;

            if (control.IsDown)
            {
                control.ReportBtn.Visibility = Visibility.Collapsed;
                control.DownBtn.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Created in the constructor and used as the DataContext. Every list and selection below
        /// lives in its DPModel.
        /// </summary>
        private DataPointViewModel DataPointVM;

        /// <summary>
        /// Guards the one-time setup in the Loaded handler, because Loaded can fire again when the
        /// control is re-added to the visual tree, and registering twice would run each message
        /// handler twice.
        /// </summary>
        private bool isFirst = true;
        /// <summary>
        /// Per-sub-device copies of data points, kept in the same order as DPModel.DevIdList so
        /// both can be trimmed and refilled together.
        /// </summary>
        private List<SubDevTempDpModel> dpCacheList = new List<SubDevTempDpModel>();

        public DataPointUC()
        {
            InitializeComponent();

            DataPointVM = new DataPointViewModel();
            DataContext = DataPointVM;
        }

        private void Register()
        {
            // The DpModel token is the bare Name. Both sub-device messages share the Name + "_Dev"
            // token and are told apart only by their payload type.
            Messenger.Default.Register<DpModel>(this, Name, msg => { InitDpInfo(msg); });

            Messenger.Default.Register<SubDevTempDpModel>(this, Name + "_Dev", (msg) =>
            {
                InitDevIdList(msg);
            });

            Messenger.Default.Register<List<SubDevTempDpModel>>(this, Name + "_Dev",
                msg => { InitSubDevIdList(msg); });
        }

        /// <summary>
        /// Rebuilds the data-point command list from a product model. The old commands and text are
        /// cleared first, so a null model leaves the control empty with a warning logged. The model
        /// is cloned before filtering, so later edits to the sender's copy do not change the listed
        /// items.
        /// </summary>
        private void InitDpInfo(DpModel model)
        {
            DataPointVM.DPModel.DpCmdList.Clear();
            DataPointVM.DPModel.DPCmdInfoList.Clear();
            DataPointVM.DPModel.TxtCmd = "";

            var modelNew = model != null ? Function.Clone(model) : null;
            if (modelNew == null)
            {
                CommonPara.Log.Warn("装载上报控件数据时，数据为空");
                return;
            }

            List<DpDataItem> items;
            // Points marked DpAll appear in both modes. Otherwise the send-down control lists only
            // DpOnlyDown points and the report control lists only DpOnlyReport points.
            if (IsDown)
            {
                items = modelNew.Dp_Data?.Where(p =>
                    p.Mode == CommonPara.DpAll || p.Mode == CommonPara.DpOnlyDown).ToList();
            }
            else
            {
                items = modelNew.Dp_Data?.Where(p =>
                    p.Mode == CommonPara.DpAll || p.Mode == CommonPara.DpOnlyReport).ToList();
            }

            // Keys run 0, 1, 2… in the filtered order, for example three matching points get keys
            // 0 to 2 whatever their positions in Dp_Data.
            var index = 0;
            items?.ForEach(p =>
            {
                var m1 = new ComboboxInfoModel_DP()
                {
                    Key = index, Text = p.Name, DataItem = p,
                };
                DataPointVM.DPModel.DpCmdList.Add(m1);

                index++;
            });

            // Selecting the first command lets the bound selector raise its selection change,
            // which builds the value list for that point.
            if (DataPointVM.DPModel.DpCmdList.Count > 0)
            {
                DataPointVM.DPModel.DpCmd = DataPointVM.DPModel.DpCmdList[0];
            }
        }

        /// <summary>
        /// A known sub-device gets its cached data point replaced, and the selected sub-device's
        /// previous product key is kept so the point list is rebuilt only if that key changed. A new
        /// sub-device goes to the front of both lists to keep them aligned.
        /// </summary>
        private void InitDevIdList(SubDevTempDpModel model)
        {
            var item = dpCacheList.FirstOrDefault(p => p.SubId == model.SubId);
            var selKey = DataPointVM.DPModel.DevId?.Key ?? "";
            var tempPid = dpCacheList.FirstOrDefault(p => p.SubId == selKey)?.DataPoint?.Pro_Key ?? "";
            if (item != null)
            {
                //缓存dp
                item.DataPoint = Function.Clone(model.DataPoint);
            }
            else
            {
                //如果不在列表中则插入
                SubDevTempDpModel temp = new SubDevTempDpModel()
                {
                    SubId = model.SubId, DataPoint = Function.Clone(model.DataPoint)
                };
                DataPointVM.DPModel.DevIdList.Insert(0,
                    new ComboBoxInfoModel<string>() {Key = model.SubId, DisplayName = model.SubId});
                dpCacheList.Insert(0, temp);
            }

            // A null list skips the trimming and refilling in InitSubDevIdList, and tempPid is the
            // product key the selected sub-device had before this update.
            InitSubDevIdList(null, tempPid);
        }

        /// <summary>
        /// Merges a full sub-device list, or with a null list just rechecks the selection, then
        /// reloads the data points only if the selected sub-device's product key differs from
        /// prdKey. Example: cache [0000, A, B] with A selected and a new list [C, A]; prdKey is A's
        /// old key, both lists shrink to [0000], then become [0000, C, A], A stays selected, and
        /// the points reload only if A's new product key differs.
        /// </summary>
        private void InitSubDevIdList(List<SubDevTempDpModel> list, string pid = "")
        {
            var lastKey = DataPointVM.DPModel.DevId?.Key ?? "";
            var prdKey = list != null
                ? dpCacheList.FirstOrDefault(p => p.SubId == lastKey)?.DataPoint?.Pro_Key ?? ""
                : pid;

            // An entry keyed "0000" at the front survives a full refresh while every other entry
            // is dropped, and this is done for both lists so that their positions still match.
            if (list != null)
            {
                if (dpCacheList.Count > 0)
                {
                    //避免出现整体刷新的情况
                    if (dpCacheList[0].SubId != "0000")
                    {
                        dpCacheList.Clear();
                    }
                    else
                    {
                        if (dpCacheList.Count > 1)
                        {
                            dpCacheList.RemoveRange(1, dpCacheList.Count - 1);
                        }
                    }
                }

                if (DataPointVM.DPModel.DevIdList.Count > 0)
                {
                    //避免出现整体刷新的情况
                    if (DataPointVM.DPModel.DevIdList[0].Key != "0000")
                    {
                        DataPointVM.DPModel.DevIdList.Clear();
                    }
                    else
                    {
                        if (DataPointVM.DPModel.DevIdList.Count > 1)
                        {
                            for (int i = DataPointVM.DPModel.DevIdList.Count - 1; i > 0; i--)
                            {
                                DataPointVM.DPModel.DevIdList.RemoveAt(i);
                            }
                        }
                    }
                }

                list.ForEach(p =>
                {
                    //子设备列表
                    DataPointVM.DPModel.DevIdList.Add(new ComboBoxInfoModel<string>()
                        {Key = p.SubId, DisplayName = p.SubId});

                    //子设备DP
                    var temp = new SubDevTempDpModel()
                    {
                        SubId = p.SubId, DataPoint = Function.Clone(p.DataPoint)
                    };
                    dpCacheList.Add(temp);
                });
            }

            // Keeps the previous selection when its key is still listed, otherwise falls back to
            // the first entry, or to null when the list is empty.
            DataPointVM.DPModel.DevId =
                DataPointVM.DPModel.DevIdList.FirstOrDefault(p => p.Key == lastKey) ??
                (DataPointVM.DPModel.DevIdList.Count > 0 ? DataPointVM.DPModel.DevIdList[0] : null);
            if (DataPointVM.DPModel.DevId == null)
            {
                InitDpInfo(null);
            }
            else
            {
                // A selection other than "0000" with no cached data point is moved to the first
                // entry instead.
                if (DataPointVM.DPModel.DevId.Key != "0000")
                {
                    var index = dpCacheList.FindIndex(p =>
                        p.SubId == DataPointVM.DPModel.DevId.Key && p.DataPoint != null);
                    if (index == -1)
                    {
                        DataPointVM.DPModel.DevId = DataPointVM.DPModel.DevIdList[0];
                    }
                }

                var index1 = dpCacheList.FindIndex(p =>
                    p.SubId == DataPointVM.DPModel.DevId.Key && p.DataPoint != null &&
                    p.DataPoint.Pro_Key == prdKey);
                // No reload happens when the selected sub-device's cached product key still equals
                // prdKey, which keeps the current command and value choices in place.
                if (index1 == -1)
                {
                    InitDpInfo(dpCacheList.First(p => p.SubId == DataPointVM.DPModel.DevId.Key).DataPoint);
                }
            }
        }

        /// <summary>
        /// Rebuilds the value choices whenever the data-point command changes. An "obj" point picks
        /// its builder by its property type. A "raw" point gets a text box. Any other type leaves
        /// the list empty and the visibilities unchanged.
        /// </summary>
        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataPointVM.DPModel.PropertyList.Clear();
            if (DataPointVM.DPModel.DpCmd == null) return;

            // Bitmap and string properties use the text box instead of the combo box, and no "obj"
            // type shows the percentage button until TypeValue decides to.
            if (DataPointVM.DPModel.DpCmd.DataItem.Type == "obj")
            {
                ProCmb.Visibility = Visibility.Visible;
                TextBox.Visibility = Visibility.Collapsed;
                ShowPercBtn.Visibility = Visibility.Collapsed;

                switch (DataPointVM.DPModel.DpCmd.DataItem.Property.Type)
                {
                    case "bool":
                        TypeBool();
                        break;
                    case "value":
                        TypeValue();
                        break;
                    case "enum":
                        TypeEnum();
                        break;
                    case "bitmap":
                        ProCmb.Visibility = Visibility.Collapsed;
                        TextBox.Visibility = Visibility.Visible;
                        TypeLabel();
                        break;
                    case "string":
                        ProCmb.Visibility = Visibility.Collapsed;
                        TextBox.Visibility = Visibility.Visible;
                        TypeString();
                        break;
                }

                return;
            }

            if (DataPointVM.DPModel.DpCmd.DataItem.Type == "raw")
            {
                ProCmb.Visibility = Visibility.Collapsed;
                TextBox.Visibility = Visibility.Visible;
                ShowPercBtn.Visibility = Visibility.Collapsed;
                TypeRaw();
            }
        }



        /// <summary>
        /// Bool
        /// </summary>
        private void TypeBool()
        {
            var index = 0;
            var on = new ComboboxInfoModel_DP() {Key = index++, Text = "On", FunctionCmd = new byte[] {0x01}};
            var off = new ComboboxInfoModel_DP() {Key = index++, Text = "Off", FunctionCmd = new byte[] {0x00}};

            DataPointVM.DPModel.PropertyList.Add(on);
            DataPointVM.DPModel.PropertyList.Add(off);

            DataPointVM.DPModel.Property = DataPointVM.DPModel.PropertyList[0];
        }

        /// <summary>
        /// Lists numeric values from Min in steps of Step. Each value's command is its four-byte
        /// int from BitConverter, reversed, which on a little-endian machine gives big-endian
        /// order, for example 300 becomes 00 00 01 2C.
        /// </summary>
        private void TypeValue()
        {
            var index = 0;
            if (DataPointVM.DPModel.DpCmd.DataItem.Property == null) return;

            // Long ranges are cut to the first EveryShowNum values and the percentage button is
            // shown. For example, Min 0, Max 1000, Step 1 and an EveryShowNum of 100 list 0 to 99.
            if ((DataPointVM.DPModel.DpCmd.DataItem.Property.Max -
                 DataPointVM.DPModel.DpCmd.DataItem.Property.Min) /
                DataPointVM.DPModel.DpCmd.DataItem.Property.Step > DataPointVM.EveryShowNum)
            {
                // 显示按钮
                ShowPercBtn.Visibility = Visibility.Visible;

                int i_1 = 0;
                for (var i = 0; i < DataPointVM.EveryShowNum; i++)
                {
                    i_1 = DataPointVM.DPModel.DpCmd.DataItem.Property.Min +
                          i * DataPointVM.DPModel.DpCmd.DataItem.Property.Step;
                    var m = new ComboboxInfoModel_DP()
                    {
                        Key = index++,
                        Text = i_1.ToString() + DataPointVM.DPModel.DpCmd.DataItem.Property.Unit,
                        FunctionCmd = BitConverter.GetBytes(i_1),
                    };
                    Array.Reverse(m.FunctionCmd);

                    DataPointVM.DPModel.PropertyList.Add(m);
                }

                // Shows how far into the range the last listed value reaches, truncated to an int:
                // in the example above, 99 of 1000 gives 9%.
                DataPointVM.DPModel.ShowPercentage =
                    SingletonInfo.GetInstance().globalresdic["ShowPercentage"].ToString() + (int) ((i_1 -
                                                                                         DataPointVM.DPModel.DpCmd.DataItem
                                                                                             .Property.Min) /
                                                                                        (double) (DataPointVM.DPModel
                                                                                                     .DpCmd.DataItem
                                                                                                     .Property.Max -
                                                                                                 DataPointVM.DPModel
                                                                                                     .DpCmd.DataItem
                                                                                                     .Property
                                                                                                     .Min) * 100) + "%";
            }
            else
            {
                // Short ranges list every value with Max included, for example Min 0, Max 10, Step
                // 5 gives 0, 5 and 10.
                for (var i = DataPointVM.DPModel.DpCmd.DataItem.Property.Min;
                    i <= DataPointVM.DPModel.DpCmd.DataItem.Property.Max;
                    i += DataPointVM.DPModel.DpCmd.DataItem.Property.Step)
                {
                    var m = new ComboboxInfoModel_DP()
                    {
                        Key = index++,
                        Text = i + DataPointVM.DPModel.DpCmd.DataItem.Property.Unit,
                        FunctionCmd = BitConverter.GetBytes(i),
                    };
                    Array.Reverse(m.FunctionCmd);

                    DataPointVM.DPModel.PropertyList.Add(m);
                }
            }

            if (DataPointVM.DPModel.PropertyList.Count > 0)
            {
                DataPointVM.DPModel.Property = DataPointVM.DPModel.PropertyList[0];
            }
        }

        /// <summary>
        /// Each enum name gets a one-byte command equal to its position in Range, so the third name
        /// sends 0x02, and the first name is selected.
        /// </summary>
        private void TypeEnum()
        {
            if (DataPointVM.DPModel.DpCmd.DataItem.Property?.Range != null)
            {
                var index = 0;
                var lastIndex = 0;
                foreach (var key in DataPointVM.DPModel.DpCmd.DataItem.Property.Range)
                {
                    var m = new ComboboxInfoModel_DP()
                    {
                        Key = index++,
                        Text = key,
                        FunctionCmd = new byte[] {(byte) lastIndex}
                    };

                    DataPointVM.DPModel.PropertyList.Add(m);

                    lastIndex++;
                }

                DataPointVM.DPModel.Property = DataPointVM.DPModel.PropertyList[0];
            }
        }

        private void TypeLabel()
        {
        }

        /// <summary>
        /// Adds one entry carrying the current text command and no command bytes, so the text box
        /// content is what is used.
        /// </summary>
        private void TypeString()
        {
            if (DataPointVM.DPModel.DpCmd.DataItem != null)
            {
                var index = 0;

                var m = new ComboboxInfoModel_DP()
                {
                    Key = index++,
                    Text = DataPointVM.DPModel.TxtCmd
                };

                DataPointVM.DPModel.PropertyList.Add(m);
            }
        }

        /// <summary>
        /// Same single text entry as TypeString, used for "raw" points.
        /// </summary>
        private void TypeRaw()
        {
            if (DataPointVM.DPModel.DpCmd.DataItem != null)
            {
                var index = 0;

                var m = new ComboboxInfoModel_DP()
                {
                    Key = index++,
                    Text = DataPointVM.DPModel.TxtCmd
                };

                DataPointVM.DPModel.PropertyList.Add(m);
            }
        }

        /// <summary>
        /// Runs setup once: copies Name to the view model, sets the percentage text to its
        /// localized label plus 0%, and registers the messenger handlers.
        /// </summary>
        private void DataPointUC_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (isFirst)
            {
                DataPointVM.Name = Name;
                DataPointVM.DPModel.ShowPercentage =
                    SingletonInfo.GetInstance().globalresdic["ShowPercentage"].ToString() + "0%";
                Register();
                isFirst = false;

                // Only controls whose Name starts with "gateway", in any letter case, show the
                // sub-device selector.
                if (Name.ToLower().IndexOf("gateway") == 0)
                {
                    DevIdBlock.Visibility = Visibility.Visible;
                    DevIdBox.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Loads the chosen sub-device's cached data points. A sub-device with no cache entry or no
        /// data point empties the command list and text instead.
        /// </summary>
        private void DevIdBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataPointVM.DPModel.DevId == null) return;

            var preDp = dpCacheList.FirstOrDefault(p => p.SubId == DataPointVM.DPModel.DevId.Key);
            if (preDp == null || preDp.DataPoint == null)
            {
                DataPointVM.DPModel.DpCmdList.Clear();
                DataPointVM.DPModel.DPCmdInfoList.Clear();
                DataPointVM.DPModel.TxtCmd = "";

                return;
            }

            InitDpInfo(preDp.DataPoint);
        }
    }
}
