/*
 * Code-behind for a serial port panel bound to its own SerialPortViewModel. Opening the port
 * dropdown rebuilds the list from the ports the system currently reports. On load the control
 * copies its Name into the view model and registers for close messages. A close message naming
 * this instance's selected, open port marks it closed, resets the button caption from the theme
 * dictionary and sends the model on with the control's Name as token.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.ViewModel;
using GalaSoft.MvvmLight.Messaging;

namespace DebugHelper.Common.View.Controls
{
    public partial class SerialPortUC : UserControl
    {
        private readonly SerialPortViewModel SerialPortVM;

        public SerialPortUC()
        {
            InitializeComponent();

            SerialPortVM = new SerialPortViewModel();
            DataContext = SerialPortVM;
        }

        private void ComboBox_OnDropDownOpened(object sender, EventArgs e)
        {
            SerialPortVM.SerialPortModel.ComPortNameList.Clear();
            // Keys are zero-based positions in the order GetPortNames returns, not numbers taken
            // from the port names.
            int i = 0;

            foreach (string s in SerialPort.GetPortNames())
            {
                SerialPortVM.SerialPortModel.ComPortNameList.Add(new ComboboxInfoModel
                {
                    Key = i,
                    Text = s
                });
                i++;
            }
        }

        private void SerialPortPage_OnLoaded(object sender, RoutedEventArgs e)
        {
            SerialPortVM.Name = this.Name;
            // Every loaded instance receives messages sent with this token, so each one filters by
            // port name in CloseSerialPort.
            Messenger.Default.Register<string>(this, MessengerCmd.CloseSerialPort, msg => { CloseSerialPort(msg); });
        }

        private void CloseSerialPort(string portName)
        {
            if (SerialPortVM.SerialPortModel.ComPortName == null ||
                string.IsNullOrEmpty(SerialPortVM.SerialPortModel.ComPortName.Text))
            {
                return;
            }

            // Only the instance whose selected port matches the message acts; others return
            // unchanged.
            if (SerialPortVM.SerialPortModel.ComPortName.Text != portName)
            {
                return;
            }

            // A port already marked closed is left alone, so a repeated message sends nothing.
            if (SerialPortVM.SerialPortModel.comPortstate)
            {
                SerialPortVM.SerialPortModel.comPortstate = false;
                ResourceDictionary dic = Function.GetThemeDictionary("OpenSerial");
                SerialPortVM.BtnName = dic["OpenSerial"].ToString();

                // The control's Name is the token, so only listeners registered under that same
                // name receive the updated model.
                Messenger.Default.Send(SerialPortVM.SerialPortModel, this.Name);
            }
        }

        /// <summary>
        /// 刷新串口列表并选中第一个串口
        /// </summary>
        private void SelectFirstPort()
        {
            // Passing nulls works because the dropdown handler never reads sender or args.
            ComboBox_OnDropDownOpened(null, null);
            if (SerialPortVM.SerialPortModel.ComPortNameList.Count > 0)
            {
                SerialPortVM.SerialPortModel.ComPortName = SerialPortVM.SerialPortModel.ComPortNameList[0];
            }
        }
    }
}
