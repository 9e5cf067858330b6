/*
 * Wraps a DpExceptionViewModel and adapts its layout to the kind of device chosen through the
 * DpUseType dependency property. Changing DpUseType shows the time-type box and other fields that
 * kind uses, then passes the kind to the view model's SetSelectType. IsCanSyncReport enables or
 * disables the report combo box. The owner feeds command bytes through the Set methods, and at
 * first load the control's Name is copied into the view model before Register is called.
 */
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
    /// DpExceptionUC.xaml 的交互逻辑
    /// </summary>
    public partial class DpExceptionUC : UserControl
    {
        public DpUseType DpUseType
        {
            get { return (DpUseType)GetValue(DpUseTypeProperty); }
            set { SetValue(DpUseTypeProperty, value); }
        }

        /// <summary>
        /// 是否可以同步/异步上报
        /// </summary>
        public bool IsCanSyncReport
        {
            get { return (bool)GetValue(IsCanSyncReportProperty); }
            set { SetValue(IsCanSyncReportProperty, value); }
        }

        public static readonly DependencyProperty DpUseTypeProperty = DependencyProperty.Register
            ("DpUseType", typeof(DpUseType), typeof(DpExceptionUC),
            new PropertyMetadata(DpUseType.Default, DpUseTypePropertyChangedCallback));

        public static readonly DependencyProperty IsCanSyncReportProperty = DependencyProperty.Register
            ("IsCanSyncReport", typeof(bool), typeof(DpExceptionUC),
             new PropertyMetadata(false, IsCanSyncReportPropertyChangedCallback));

        /// <summary>
        /// WPF calls this only on a real change, so the default value Default never triggers it.
        /// The view-model check matters because DataContext is set only after InitializeComponent.
        /// </summary>
        private static void DpUseTypePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var ins = sender as DpExceptionUC;
            if (ins == null)
                return;

            var data = ins.DataContext as DpExceptionViewModel;
            if (data == null)
                return;

            if (ins.DpUseType == DpUseType.Default)
                return;

            // These two settings are the baseline for every non-Default kind. NB and ZigBeeUart
            // then hide the time-type label, and ZigBeeUart also swaps in the other report combo
            // box and locks the type box.
            ins.DpTypeBox.IsEnabled = true;
            ins.TimeTypeBlock.Visibility = Visibility.Visible;
            // Time-type boxes are only made visible here, never collapsed, so a box shown for an
            // earlier kind stays visible if DpUseType changes again.
            if (ins.DpUseType == DpUseType.ZigBeeApartmentDoorLock)
            {
                ins.TimeTypeBox.Visibility = Visibility.Visible;
            }
            else if (ins.DpUseType == DpUseType.WiFiDoorLock)
            {
                ins.WiFiDoorLockTimeTypeBox.Visibility = Visibility.Visible;
            }
            else if (ins.DpUseType == DpUseType.BleDoorLock)
            {
                ins.BleDoorLockTimeTypeBox.Visibility = Visibility.Visible;
            }
            else if (ins.DpUseType == DpUseType.BleSinglePoint)
            {
                // BleSinglePoint shares the Ble door-lock time-type box.
                ins.BleDoorLockTimeTypeBox.Visibility = Visibility.Visible;
            }
            else if(ins.DpUseType == DpUseType.WiFiLowPower)
            {
                ins.WiFiLowPowerTimeTypeBox.Visibility = Visibility.Visible;
            }
            else if (ins.DpUseType == DpUseType.NB)
            {
                ins.TimeTypeBlock.Visibility = Visibility.Collapsed;
            }
            else if (ins.DpUseType == DpUseType.ZigBeeUart)
            {
                ins.TimeTypeBlock.Visibility = Visibility.Collapsed;
                ins.ReportComboBox.Visibility = Visibility.Collapsed;
                ins.ReportExComboBox.Visibility = Visibility.Visible;
                ins.DpTypeBox.IsEnabled = false;
            }
            else if (ins.DpUseType == DpUseType.Gateway)
            {
                ins.GatewayTimeTypeBox.Visibility = Visibility.Visible;
                ins.DevIdBlock.Visibility = Visibility.Visible;
                ins.DevIdBox.Visibility = Visibility.Visible;
            }

            data.SetSelectType(ins.DpUseType, data.DpModel);
        }

        private static void IsCanSyncReportPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var ins = sender as DpExceptionUC;
            if (ins == null)
                return;

            // Only ReportComboBox follows this flag; ReportExComboBox, used for ZigBeeUart, is not
            // touched.
            ins.ReportComboBox.IsEnabled = ins.IsCanSyncReport;
        }

        private bool isFirst = true;
        public DpExceptionUC()
        {
            InitializeComponent();

            DataContext = new DpExceptionViewModel();
        }

        /// <summary>
        /// The Set methods assume DataContext is still the DpExceptionViewModel created in the
        /// constructor; if it has been replaced, the null from as makes them throw.
        /// </summary>
        public void SetCmd(byte asyn, byte sync)
        {
            var data = DataContext as DpExceptionViewModel;
            data.AsynCmd = asyn;
            data.SyncCmd = sync;
        }

        public void SetDpTypeCmd(byte normalCmd, byte recordCmd)
        {
            var data = DataContext as DpExceptionViewModel;
            data.NoRecordCmd = normalCmd;
            data.RecordCmd = recordCmd;
        }

        public void SetReportMethodCmd(byte active, byte passive)
        {
            var data = DataContext as DpExceptionViewModel;
            data.activeCmd = active;
            data.passiveCmd = passive;
        }

        public void SetPortVer(byte ver)
        {
            var data = DataContext as DpExceptionViewModel;
            data.PortVer = ver;
        }

        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so the header shows 1 for the first row. Rows raise
            // LoadingRow again when reused, which keeps the numbers current.
            e.Row.Header = e.Row.GetIndex() + 1;
        }      
       
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (isFirst)
            {
                // ControlName is set before Register so the view model has the name by then; the
                // isFirst guard keeps Register from running on later Loaded events.
                var data = DataContext as DpExceptionViewModel;
                data.ControlName = Name;
                data.Register();

                isFirst = false;
            }
        }

        /// <summary>
        /// Nothing is undone on unload, and isFirst stays false, so the first load's registration
        /// stays in effect across reloads.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
