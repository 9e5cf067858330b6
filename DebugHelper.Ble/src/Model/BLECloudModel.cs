/*
 * Holds the BLE cloud scheme's bindable state on top of BLEBaseModel: the list of RSSI result
 * choices, the chosen entry, the RSSI reading and the OTA version, the last two kept as text. Each
 * property is a plain field behind a setter that stores the value and then raises PropertyChanged,
 * so bound views refresh after every assignment.
 */
using DebugHelper.Common.Enum;
using DebugHelper.Common.Model;
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;

namespace DebugHelper.Ble.Model
{
    /// <summary>
    /// BLE云方案模型
    /// </summary>
    public class BLECloudModel : BLEBaseModel
    {
        /// <summary>
        /// rssi执行结果
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<ResultType>> _rssiResultList;

        /// <summary>
        /// rssi执行结果
        /// </summary>
        private ComboBoxInfoModel<ResultType> _rssiResult;

        /// <summary>
        /// rssi值
        /// </summary>
        private string _rssiValue;

        /// <summary>
        /// OTA工作版本
        /// </summary>
        private string _otaVer;

        /// <summary>
        /// rssi执行结果
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<ResultType>> RssiResultList
        {
            get
            {
                return _rssiResultList;
            }
            set
            {
                _rssiResultList = value;
                // Only replacing the whole collection raises this notification; adding or removing
                // items is reported by the ObservableCollection itself.
                RaisePropertyChanged(() => RssiResultList);
            }
        }

        /// <summary>
        /// rssi执行结果
        /// </summary>
        public ComboBoxInfoModel<ResultType> RssiResult
        {
            get
            {
                return _rssiResult;
            }
            set
            {
                _rssiResult = value;
                // The lambda form lets MvvmLight take the property name from the expression, so
                // renaming the property keeps the notification in step.
                RaisePropertyChanged(() => RssiResult);
            }
        }

        /// <summary>
        /// rssi值
        /// </summary>
        public string RssiValue
        {
            get
            {
                return _rssiValue;
            }
            set
            {
                _rssiValue = value;
                // Kept as a string, so the reading reaches the view exactly as assigned, with no
                // numeric parsing.
                RaisePropertyChanged(() => RssiValue);
            }
        }

        /// <summary>
        /// OTA工作版本
        /// </summary>
        public string OtaVer
        {
            get
            {
                return _otaVer;
            }
            set
            {
                _otaVer = value;
                RaisePropertyChanged(() => OtaVer);
            }
        }
    }
}
