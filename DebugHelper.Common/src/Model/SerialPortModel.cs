/*
 * Basic serial-port settings for the view: the chosen port, the list it is picked from, the baud
 * rate as text and an open flag. Notifying properties raise PropertyChanged on each set.
 * comPortstate is a plain auto-property starting false, so views bound to it are not told of
 * changes.
 */
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 基本设置
    /// </summary>
    public class SerialPortModel : ObservableObject
    {
        private ComboboxInfoModel _comPortName;

        /// <summary>
        /// 串口
        /// </summary>
        public ComboboxInfoModel ComPortName
        {
            get { return _comPortName; }
            // ComPortName is set independently of ComPortNameList; replacing the list neither
            // clears nor re-selects it.
            set { _comPortName = value; RaisePropertyChanged(() => ComPortName); }
        }

        /// <summary>
        /// 串口开关
        /// </summary>
        public bool comPortstate { get; set; } = false;

        private ObservableCollection<ComboboxInfoModel> _comPortNameList;

        /// <summary>
        /// 串口列表信息
        /// </summary>
        public ObservableCollection<ComboboxInfoModel> ComPortNameList
        {
            get { return _comPortNameList; }
            set { _comPortNameList = value; RaisePropertyChanged(() => ComPortNameList); }
        }

        /// <summary>
        /// Kept as a string, so any text can be stored, and callers must parse it to a number
        /// before configuring a port with it.
        /// </summary>
        private string _baudRate;
        /// <summary>
        /// 波特率
        /// </summary>
        public string BaudRate
        {
            get { return _baudRate; }
            set { _baudRate = value; RaisePropertyChanged(() => BaudRate); }
        }
    }
}
