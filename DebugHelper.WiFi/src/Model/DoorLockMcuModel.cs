/*
 * Holds the bindable state for a door lock MCU test view: temporary password mode, periodic and
 * scheduled temporary password lists, the selected type, the module SN, an offline dynamic
 * password with its time, and a temporary password with its end time. Each setter stores its field
 * and raises change notification. TempPwdType also sends the new mode through the MvvmLight
 * default Messenger, using the token held in SendTempPwdType. Any recipient registered for
 * TempPwdGroupType under an equal token therefore hears every assignment.
 */
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Model;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace DebugHelper.WiFi.Model
{
    public class DoorLockMcuModel : BaseDataModel
    {
        #region public

        /// <summary>
        /// Token string for the mode message; recipients must register with an equal string to
        /// receive it, and because this is a public instance field, reassigning it changes where
        /// that one instance sends.
        /// </summary>
        public string SendTempPwdType = "WiFiDoorLockSendTempPwdTypeMsgId";

        /// <summary>
        /// 临时密码模式
        /// </summary>
        public TempPwdGroupType TempPwdType
        {
            get => _workModel;
            set
            {
                _workModel = value;
                RaisePropertyChanged(() => TempPwdType);
                // Runs on every assignment, even when the mode is unchanged, after bindings have
                // been notified; the payload is the value just stored.
                Messenger.Default.Send(_workModel, SendTempPwdType);
            }
        }

        /// <summary>
        /// 周期列表
        /// </summary>
        public ObservableCollection<TempPwdModel> TempPwdList
        {
            // Periodic temporary password entries; replacing the whole collection notifies through
            // this setter, while adding or removing items is reported by the ObservableCollection
            // itself.
            get => _tempPwdList;
            set
            {
                _tempPwdList = value;
                RaisePropertyChanged(() => TempPwdList);
            }
        }

        /// <summary>
        /// 计划列表
        /// </summary>
        public ObservableCollection<TempPwdModel> TempPwdScheduleList
        {
            // Scheduled entries are kept in their own collection, separate from TempPwdList, so
            // each list changes without affecting the other.
            get => _tempPwdScheduleList;
            set
            {
                _tempPwdScheduleList = value;
                RaisePropertyChanged(() => TempPwdScheduleList);
            }
        }

        /// <summary>
        /// 选择的类型
        /// </summary>
        public SelectType SelectedType
        {
            // SelectedType starts as SelectType.All.
            get => _selectedType;
            set
            {
                _selectedType = value;
                RaisePropertyChanged(() => SelectedType);
            }
        }

        /// <summary>
        /// 当前MCU配置的模组SN
        /// </summary>
        public string McuSn
        {
            // The SN text is stored as given, with no format check.
            get => _mcuSn;
            set
            {
                _mcuSn = value;
                RaisePropertyChanged(() => McuSn);
            }
        }
        
        /// <summary>
        /// 离线动态密码
        /// </summary>
        public string OffLineDynamicPwd
        {
            get => _offLineDynamicPwd;
            set
            {
                _offLineDynamicPwd = value;
                RaisePropertyChanged(() => OffLineDynamicPwd);
            }
        }
        
        /// <summary>
        /// 离线动态密码日期时间
        /// </summary>
        public DateTime OffLineDynamicPwdTime
        {
            // Starts as DateTime.Now, captured when the model is constructed rather than when the
            // property is first read.
            get => _offLineDynamicPwdTime;
            set
            {
                _offLineDynamicPwdTime = value;
                RaisePropertyChanged(() => OffLineDynamicPwdTime);
            }
        }

        /// <summary>
        /// 临时密码
        /// </summary>
        public string TempPwd
        {
            get => _tempPwd;
            set
            {
                _tempPwd = value;
                RaisePropertyChanged(() => TempPwd);
            }
        }

        /// <summary>
        /// 临时密码失效时间
        /// </summary>
        public string TempPwdEndTime
        {
            // The end time is held as text rather than DateTime, unlike OffLineDynamicPwdTime, so
            // its format is up to whoever sets it.
            get => _tempPwdEndTime;
            set
            {
                _tempPwdEndTime = value;
                RaisePropertyChanged(() => TempPwdEndTime);
            }
        }

        #endregion

        #region private

        /// <summary>
        /// 临时密码模式
        /// </summary>
        private TempPwdGroupType _workModel;

        /// <summary>
        /// 周期列表
        /// </summary>
        private ObservableCollection<TempPwdModel> _tempPwdList;

        /// <summary>
        /// 计划列表
        /// </summary>
        private ObservableCollection<TempPwdModel> _tempPwdScheduleList;

        /// <summary>
        /// 选择的类型(默认为周期类型)
        /// </summary>
        private SelectType _selectedType = SelectType.All;

        /// <summary>
        /// 当前MCU配置的模组SN
        /// </summary>
        private string _mcuSn;
        
        /// <summary>
        /// 离线动态密码
        /// </summary>
        private string _offLineDynamicPwd;
        
        /// <summary>
        /// 离线动态密码日期时间
        /// </summary>
        private DateTime _offLineDynamicPwdTime = DateTime.Now;

        /// <summary>
        /// 临时密码
        /// </summary>
        private string _tempPwd;

        /// <summary>
        /// 临时密码失效时间
        /// </summary>
        private string _tempPwdEndTime;

        #endregion
    }
}
