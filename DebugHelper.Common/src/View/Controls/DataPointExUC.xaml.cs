/*
 * Code-behind for a control that lets the user pick a data point and a value to report. On first
 * load it copies its element Name into the view model and registers for DpModel messages under
 * that Name. Each message refills the point list with points whose mode allows reporting. Choosing
 * a point rebuilds the value list: fixed On/Off entries, enum entries, a first page of stepped
 * numbers, or a free text box for bitmap, string and raw types.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.ViewModel;
using GalaSoft.MvvmLight.Messaging;

namespace DebugHelper.Common.View.Controls
{
    /// <summary>
    /// DataPointExUC.xaml 的交互逻辑：页面以控件名为令牌发来DP点，选值后组成上报指令
    /// </summary>
    public partial class DataPointExUC : UserControl
    {
        private readonly DataPointExViewModel viewModel = new DataPointExViewModel();

        /// <summary>
        /// Loaded can fire again when the control re-enters the visual tree; this flag limits
        /// registration and setup to the first time.
        /// </summary>
        private bool isFirst = true;

        public DataPointExUC()
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!isFirst)
            {
                return;
            }
            isFirst = false;
            // Name must already be set, because it becomes both the view model's name and the
            // message token.
            viewModel.Name = Name;
            viewModel.DPModel.ShowPercentage = SingletonInfo.GetInstance().globalresdic["ShowPercentage"] + "0%";
            // 只列出MCU可上报的DP点
            Messenger.Default.Register<DpModel>(this, Name, msg =>
            {
                // Both lists are cleared first, so a new DpModel replaces the previous points
                // rather than adding to them; a null message or null Dp_Data leaves both lists
                // empty.
                viewModel.DPModel.DpCmdList.Clear();
                viewModel.DPModel.DPCmdInfoList.Clear();
                // Key is read from the list count before each add, so keys run 0, 1, 2… in list
                // order.
                msg?.Dp_Data?.Where(p => p.Mode == CommonPara.DpAll || p.Mode == CommonPara.DpOnlyReport).ToList().ForEach(p =>
                    viewModel.DPModel.DpCmdList.Add(new ComboboxInfoModel_DP { Key = viewModel.DPModel.DpCmdList.Count, Text = p.Name, DataItem = p }));
                // The selection is null when no point qualifies.
                viewModel.DPModel.DpCmd = viewModel.DPModel.DpCmdList.FirstOrDefault();
            });
        }

        /// <summary>
        /// bool、enum、value在下拉框中选值（value多于一页时用翻页按钮），bitmap、string、raw在文本框中输入
        /// </summary>
        private void DpCmd_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var model = viewModel.DPModel;
            model.PropertyList.Clear();
            ShowPercBtn.Visibility = Visibility.Collapsed;
            var item = model.DpCmd?.DataItem;
            if (item == null)
            {
                return;
            }
            // For obj points the value type comes from Property.Type. An obj with no Property
            // yields null, matches no branch and leaves the value list empty.
            var type = item.Type == "obj" ? item.Property?.Type : item.Type;
            var isText = type == "bitmap" || type == "string" || type == "raw";
            ProCmb.Visibility = isText ? Visibility.Collapsed : Visibility.Visible;
            TextBox.Visibility = isText ? Visibility.Visible : Visibility.Collapsed;
            // A hex-style hint is shown for bitmap and raw; string input gets no hint.
            model.TextTip = isText && type != "string" ? "0A 1B 2C" : null;
            if (type == "bool")
            {
                model.PropertyList.Add(new ComboboxInfoModel_DP { Key = 0, Text = "On", FunctionCmd = new byte[] { 0x01 } });
                model.PropertyList.Add(new ComboboxInfoModel_DP { Key = 1, Text = "Off", FunctionCmd = new byte[] { 0x00 } });
            }
            else if (type == "enum")
            {
                // Each enum entry's command byte is its index: the third range entry gets Key 2
                // and byte 0x02.
                item.Property.Range?.ForEach(p => model.PropertyList.Add(new ComboboxInfoModel_DP { Key = model.PropertyList.Count, Text = p, FunctionCmd = new[] { (byte)model.PropertyList.Count } }));
            }
            else if (type == "value" && item.Property.Step > 0)
            {
                // Adds at most EveryShowNum values, starting at Min. For example, Min 0, Max 100,
                // Step 10 and a page size of 5 give 0, 10, 20, 30, 40.
                for (int val = item.Property.Min; val <= item.Property.Max && model.PropertyList.Count < viewModel.EveryShowNum; val += item.Property.Step)
                {
                    model.PropertyList.Add(new ComboboxInfoModel_DP { Key = model.PropertyList.Count, Text = val + item.Property.Unit, FunctionCmd = Function.Int32toByte(val) });
                }
                // Integer division counts the steps past Min: (100-0)/10 = 10 ≥ 5 shows the paging
                // button, while Min 0, Max 4, Step 1 gives 4 < 5, so all five values fit and no
                // button shows. The Step > 0 check keeps this from dividing by zero.
                if ((item.Property.Max - item.Property.Min) / item.Property.Step >= viewModel.EveryShowNum)
                {
                    ShowPercBtn.Visibility = Visibility.Visible;
                }
            }
            // The selection is null when the list is empty, as it is for text types.
            model.Property = model.PropertyList.FirstOrDefault();
        }
    }
}
