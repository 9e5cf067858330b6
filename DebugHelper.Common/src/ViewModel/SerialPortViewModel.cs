/*
 * View model for a serial-port picker. Its open command toggles the model's open state, switches
 * the button caption between the open and close resource texts, and sends the whole
 * SerialPortModel on the Name token. The model starts with an empty port list and a baud rate of
 * 9600.
 */
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.ObjectModel;

namespace DebugHelper.Common.ViewModel
{
    /// <summary>
    /// 串口选择控件：打开、关闭串口时把串口信息以控件名为令牌发给页面
    /// </summary>
    public class SerialPortViewModel : ViewModelBase
    {
        /// <summary>
        /// 控件名，即发送串口信息的令牌
        /// </summary>
        public string Name { get; set; }

        private string _btnName;
        public string BtnName
        {
            get { return _btnName; }
            set { _btnName = value; RaisePropertyChanged(() => BtnName); }
        }

        public SerialPortModel SerialPortModel { get; set; }

        private RelayCommand _openCommand;
        public RelayCommand OpenCommand
        {
            // Created lazily on the first get and cached in the field.
            get { return _openCommand ?? (_openCommand = new RelayCommand(OpenOrClose)); }
        }

        public SerialPortViewModel()
        {
            SerialPortModel = new SerialPortModel
            {
                ComPortNameList = new ObservableCollection<ComboboxInfoModel>(),
                BaudRate = "9600"
            };
            BtnName = SingletonInfo.GetInstance().globalresdic["OpenSerial"]?.ToString();
        }

        /// <summary>
        /// 未选串口时不动作；否则切换开关状态并通知页面打开或关闭
        /// </summary>
        private void OpenOrClose()
        {
            // With no port selected, or a port with empty text, the state and caption stay
            // unchanged and nothing is sent.
            if (string.IsNullOrEmpty(SerialPortModel.ComPortName?.Text))
            {
                return;
            }
            // The flag flips before the send, so receivers see the new state.
            SerialPortModel.comPortstate = !SerialPortModel.comPortstate;
            BtnName = SingletonInfo.GetInstance().globalresdic[SerialPortModel.comPortstate ? "CloseSerial" : "OpenSerial"]?.ToString();
            // The same model instance is sent every time, so receivers share it with this view
            // model.
            Messenger.Default.Send(SerialPortModel, Name);
        }
    }
}
