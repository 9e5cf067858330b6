/*
 * Bindable models for cloud temporary passwords: a group holds password items and schedule items,
 * each item carries validity times, combo-box choices and a list of weekly time windows, and each
 * window carries hour, minute, all-day and weekday choices. Every property setter stores the value
 * and then raises PropertyChanged through MvvmLight's ObservableObject without an equality check,
 * so a bound view refreshes even when the same value is assigned again. PwdType is a plain
 * auto-property and raises nothing, and its Enum qualifier binds to the DebugHelper.Common.Enum
 * namespace, which C# lookup finds before System.Enum from the using directive. Setting an item's
 * StartTime also rewrites its EndTime to one year later. An item's schedule command sends the item
 * itself over the default messenger with a string token.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 云端临时密码长显示（Model类型）
    /// </summary>
    public class CloudTempPwdModel : ObservableObject
    {
        /// <summary>
        /// 密码组类型
        /// </summary>
        public Enum.TempPwdGroupType PwdType { get; set; }
        /// <summary>
        /// 临时密码列表
        /// </summary>
        private ObservableCollection<CloudTempPwdInfoModel> _pwdList;

        /// <summary>
        /// 临时密码列表
        /// </summary>
        public ObservableCollection<CloudTempPwdInfoModel> PwdList
        {
            // Returns null until a collection is assigned, because the field has no initializer,
            // so a bound list shows nothing until then.
            get { return _pwdList; }
            set
            {
                _pwdList = value;
                // Only replacing the whole collection raises this notification; adding or removing
                // items is reported by the ObservableCollection's own CollectionChanged event.
                RaisePropertyChanged(() => PwdList);
            }
        }
        /// <summary>
        /// 密码生成的循环时间段列表
        /// </summary>
        private ObservableCollection<CloudTempPwdInfoModel> _pwdScheduleList;
        /// <summary>
        /// 密码生成的循环时间段列表
        /// </summary>
        public ObservableCollection<CloudTempPwdInfoModel> PwdScheduleList
        {
            // Holds CloudTempPwdInfoModel entries, the same type as PwdList, not
            // CloudTempPwdScheduleModel, so code that fills it must create info items.
            get { return _pwdScheduleList; }
            set
            {
                _pwdScheduleList = value;
                RaisePropertyChanged(() => PwdScheduleList);
            }
        }
        /// <summary>
        /// 密码
        /// </summary>
        private string _password;

        /// <summary>
        /// 密码
        /// </summary>
        public string Password
        {
            // Null until assigned; the group password is stored apart from each item's own
            // Password and is not copied into them.
            get { return _password; }
            set
            {
                _password = value;
                RaisePropertyChanged(() => Password);
            }
        }
        /// <summary>
        /// 有效期截止时间
        /// </summary>
        private DateTime _endTime = DateTime.Now;
        /// <summary>
        /// 有效期截止时间
        /// </summary>
        public DateTime EndTime
        {
            // Starts at the local time when the object is built, taken once by the field
            // initializer; it is not linked to the StartTime or EndTime of any item in the lists.
            get { return _endTime; }
            set
            {
                _endTime = value;
                RaisePropertyChanged(() => EndTime);
            }
        }
    }
    /// <summary>
    /// 云端临时密码单项显示（Model类型）
    /// </summary>
    public class CloudTempPwdInfoModel : ObservableObject
    {
        /// <summary>
        /// 选择框是否选中
        /// </summary>
        private bool _isChecked;

        /// <summary>
        /// 选择框是否选中
        /// </summary>
        public bool IsChecked
        {
            // Plain flag behind a row check box; nothing in this class reads it, so it only
            // matters to code that scans the items for IsChecked.
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                RaisePropertyChanged(() => IsChecked);
            }
        }
        /// <summary>
        /// 密码编号
        /// </summary>
        private string _passwordNo;

        /// <summary>
        /// 密码编号
        /// </summary>
        public string PasswordNo
        {
            // Kept as text, so a numbering is compared as strings: "10" orders before "9".
            get { return _passwordNo; }
            set
            {
                _passwordNo = value;
                RaisePropertyChanged(() => PasswordNo);
            }
        }
        /// <summary>
        /// 一次性/循环复用
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<int>> _isDisposableList;

        /// <summary>
        /// 一次性/循环复用
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<int>> IsDisposableList
        {
            // Supplies the choices, and IsDisposable holds the chosen entry; a bound selector
            // compares them with Equals, which ComboBoxInfoModel leaves as reference equality, so
            // the chosen entry must be one of the instances in this list to show as selected.
            get { return _isDisposableList; }
            set
            {
                _isDisposableList = value;
                RaisePropertyChanged(() => IsDisposableList);
            }
        }
        /// <summary>
        /// 一次性/循环复用
        /// </summary>
        private ComboBoxInfoModel<int> _isDisposable;

        /// <summary>
        /// 一次性/循环复用
        /// </summary>
        public ComboBoxInfoModel<int> IsDisposable
        {
            // Starts null, so reading IsDisposable.Key throws NullReferenceException until an
            // entry is chosen; what each int key means is set by whoever builds IsDisposableList.
            get { return _isDisposable; }
            set
            {
                _isDisposable = value;
                RaisePropertyChanged(() => IsDisposable);
            }
        }
        /// <summary>
        /// 是否立即生效列表（数据类型使用int）
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<int>> _validStatusList;

        /// <summary>
        /// 使用状态列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<int>> ValidStatusList
        {
            // Paired with ValidStatus in the same way as IsDisposableList with IsDisposable: this
            // is the set of int-keyed choices, the selection lives in the next property.
            get { return _validStatusList; }
            set
            {
                _validStatusList = value;
                RaisePropertyChanged(() => ValidStatusList);
            }
        }
        /// <summary>
        /// 是否立即生效
        /// </summary>
        private ComboBoxInfoModel<int> _validStatus;

        /// <summary>
        /// 是否立即生效
        /// </summary>
        public ComboBoxInfoModel<int> ValidStatus
        {
            // Null until chosen, so ValidStatus.Key cannot be read before a selection is made.
            get { return _validStatus; }
            set
            {
                _validStatus = value;
                RaisePropertyChanged(() => ValidStatus);
            }
        }

        /// <summary>
        /// 密码有效期开始时间
        /// </summary>
        private DateTime _startTime = DateTime.Now;

        /// <summary>
        /// 密码有效期开始时间
        /// </summary>
        public DateTime StartTime
        {
            // Both this field and _endTime start at construction time, not a year apart, because
            // field initializers bypass the setter below.
            get { return _startTime; }
            set
            {
                _startTime = value;
                // Overwrites any EndTime set earlier, so a caller that needs its own end must
                // assign EndTime after StartTime. Example: a start at 10:00 on 1 March gives an
                // end at 10:00 on 1 March of the next year; AddYears keeps month, day and time of
                // day, turns 29 February into 28 February in a non-leap year, and throws
                // ArgumentOutOfRangeException for a start in year 9999.
                EndTime = value.AddYears(1);//对末尾日期变量赋值
                // EndTime's setter has already raised its notification, so listeners see EndTime
                // change before StartTime.
                RaisePropertyChanged(() => StartTime);
            }
        }
        /// <summary>
        /// 密码有效期结束时间
        /// </summary>
        private DateTime _endTime = DateTime.Now;

        /// <summary>
        /// 密码有效期结束时间
        /// </summary>
        public DateTime EndTime
        {
            // Not checked against StartTime, so an end earlier than the start is stored as given.
            get { return _endTime; }
            set
            {
                _endTime = value;
                RaisePropertyChanged(() => EndTime);
            }
        }

        /// <summary>
        /// 密码
        /// </summary>
        private string _password;

        /// <summary>
        /// 密码
        /// </summary>
        public string Password
        {
            // Null until assigned; the item's password is kept as plain text on the model.
            get { return _password; }
            set
            {
                _password = value;
                RaisePropertyChanged(() => Password);
            }
        }
        /// <summary>
        /// 密码时间段列表
        /// </summary>
        private List<CloudTempPwdScheduleModel> _scheduleList;

        /// <summary>
        /// 密码时间段列表
        /// </summary>
        public List<CloudTempPwdScheduleModel> ScheduleList
        {
            // A plain List: adding or removing windows raises no notification, so the view
            // refreshes only when a new list instance is assigned here.
            get { return _scheduleList; }
            set
            {
                _scheduleList = value;
                RaisePropertyChanged(() => ScheduleList);
            }
        }

        /// <summary>
        /// 管理时间段按钮的按钮命令
        /// </summary>
        private GalaSoft.MvvmLight.Command.RelayCommand _scheduleCommand;

        /// <summary>
        /// 管理时间段按钮的按钮命令
        /// </summary>
        public GalaSoft.MvvmLight.Command.RelayCommand ScheduleCommand
        {
            // While no command has been assigned, each read builds a new RelayCommand bound to
            // ManageSchedule without storing it in the field; once the setter has stored a
            // command, that one is returned.
            get
            {
                if (_scheduleCommand == null)
                {
                    return new GalaSoft.MvvmLight.Command.RelayCommand(ManageSchedule);
                }
                return _scheduleCommand;
            }
            set
            {
                // Raises no PropertyChanged, so a view already bound to the previous command keeps
                // using it.
                _scheduleCommand = value;
            }
        }
        /// <summary>
        /// 管理时间段
        /// </summary>
        private void ManageSchedule()
        {
            // Sends this item as the message with the token "ManageScheduleMsg"; MvvmLight's
            // messenger delivers it only to recipients registered for this type with the same
            // token, and returns nothing to the sender.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(this, "ManageScheduleMsg");
        }
    }
    /// <summary>
    /// 云端临时密码时间段显示（Model类型）
    /// </summary>
    public class CloudTempPwdScheduleModel : ObservableObject
    {
        /// <summary>
        /// 选择框是否选中
        /// </summary>
        private bool _isChecked;

        /// <summary>
        /// 选择框是否选中
        /// </summary>
        public bool IsChecked
        {
            // Row selection flag, independent of every other field in the window.
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                RaisePropertyChanged(() => IsChecked);
            }
        }
        /// <summary>
        /// 是否全天可用
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<int>> _isAllDayList;

        /// <summary>
        /// 是否全天可用
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<int>> IsAllDayList
        {
            // Choices for the all-day option; null until a list is assigned.
            get { return _isAllDayList; }
            set
            {
                _isAllDayList = value;
                RaisePropertyChanged(() => IsAllDayList);
            }
        }
        /// <summary>
        /// 是否全天可用
        /// </summary>
        private ComboBoxInfoModel<int> _isAllDay;

        /// <summary>
        /// 是否全天可用
        /// </summary>
        public ComboBoxInfoModel<int> IsAllDay
        {
            // No rule here ties this choice to the hour and minute selections: they keep their
            // values whether or not the all-day entry is chosen.
            get { return _isAllDay; }
            set
            {
                _isAllDay = value;
                RaisePropertyChanged(() => IsAllDay);
            }
        }
        /// <summary>
        /// 开始时间（小时列表）
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<int>> _startHourList;

        /// <summary>
        /// 开始时间（小时列表）
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<int>> StartHourList
        {
            // Choices for the start hour; the start time is split into two separate selections,
            // hour and minute.
            get { return _startHourList; }
            set
            {
                _startHourList = value;
                RaisePropertyChanged(() => StartHourList);
            }
        }
        /// <summary>
        /// 开始时间（小时）
        /// </summary>
        private ComboBoxInfoModel<int> _startHour;

        /// <summary>
        /// 开始时间（小时）
        /// </summary>
        public ComboBoxInfoModel<int> StartHour
        {
            // Null until chosen; reading StartHour.Key or StartMinute.Key throws while either one
            // is unselected.
            get { return _startHour; }
            set
            {
                _startHour = value;
                RaisePropertyChanged(() => StartHour);
            }
        }
        /// <summary>
        /// 开始时间（分钟列表）
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<int>> _startMinuteList;

        /// <summary>
        /// 开始时间（分钟列表）
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<int>> StartMinuteList
        {
            get { return _startMinuteList; }
            set
            {
                _startMinuteList = value;
                RaisePropertyChanged(() => StartMinuteList);
            }
        }
        /// <summary>
        /// 开始时间（分钟）
        /// </summary>
        private ComboBoxInfoModel<int> _startMinute;

        /// <summary>
        /// 开始时间（分钟）
        /// </summary>
        public ComboBoxInfoModel<int> StartMinute
        {
            // Combined with StartHour by whoever reads the window; the model keeps no single start
            // time value.
            get { return _startMinute; }
            set
            {
                _startMinute = value;
                RaisePropertyChanged(() => StartMinute);
            }
        }
        /// <summary>
        /// 结束时间（小时列表）
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<int>> _endHourList;

        /// <summary>
        /// 结束时间（小时列表）
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<int>> EndHourList
        {
            get { return _endHourList; }
            set
            {
                _endHourList = value;
                RaisePropertyChanged(() => EndHourList);
            }
        }
        /// <summary>
        /// 结束时间（小时）
        /// </summary>
        private ComboBoxInfoModel<int> _endHour;

        /// <summary>
        /// 结束时间（小时）
        /// </summary>
        public ComboBoxInfoModel<int> EndHour
        {
            // Not checked against the start selections, so an end of 08:00 with a start of 22:00
            // is stored as chosen.
            get { return _endHour; }
            set
            {
                _endHour = value;
                RaisePropertyChanged(() => EndHour);
            }
        }
        /// <summary>
        /// 结束时间（分钟列表）
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<int>> _endMinuteList;

        /// <summary>
        /// 结束时间（分钟列表）
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<int>> EndMinuteList
        {
            get { return _endMinuteList; }
            set
            {
                _endMinuteList = value;
                RaisePropertyChanged(() => EndMinuteList);
            }
        }
        /// <summary>
        /// 结束时间（分钟）
        /// </summary>
        private ComboBoxInfoModel<int> _endMinute;

        /// <summary>
        /// 结束时间（分钟）
        /// </summary>
        public ComboBoxInfoModel<int> EndMinute
        {
            // Like StartMinute, this starts null and must be picked from EndMinuteList to show as
            // selected.
            get { return _endMinute; }
            set
            {
                _endMinute = value;
                RaisePropertyChanged(() => EndMinute);
            }
        }

        /// <summary>
        /// 是否循环周一
        /// </summary>
        private bool _isCheckedMonday;

        /// <summary>
        /// 是否循环周一
        /// </summary>
        public bool IsCheckedMonday
        {
            // Each weekday is a separate bool and all start false, so a new window repeats on no
            // day until at least one flag is set.
            get { return _isCheckedMonday; }
            set
            {
                _isCheckedMonday = value;
                RaisePropertyChanged(() => IsCheckedMonday);
            }
        }
        /// <summary>
        /// 是否循环周二
        /// </summary>
        private bool _isCheckedTuesday;

        /// <summary>
        /// 是否循环周二
        /// </summary>
        public bool IsCheckedTuesday
        {
            get { return _isCheckedTuesday; }
            set
            {
                _isCheckedTuesday = value;
                RaisePropertyChanged(() => IsCheckedTuesday);
            }
        }
        /// <summary>
        /// 是否循环周三
        /// </summary>
        private bool _isCheckedWednesday;

        /// <summary>
        /// 是否循环周三
        /// </summary>
        public bool IsCheckedWednesday
        {
            get { return _isCheckedWednesday; }
            set
            {
                _isCheckedWednesday = value;
                RaisePropertyChanged(() => IsCheckedWednesday);
            }
        }
        /// <summary>
        /// 是否循环周四
        /// </summary>
        private bool _isCheckedThursday;

        /// <summary>
        /// 是否循环周四
        /// </summary>
        public bool IsCheckedThursday
        {
            get { return _isCheckedThursday; }
            set
            {
                _isCheckedThursday = value;
                RaisePropertyChanged(() => IsCheckedThursday);
            }
        }
        /// <summary>
        /// 是否循环周五
        /// </summary>
        private bool _isCheckedFriday;

        /// <summary>
        /// 是否循环周五
        /// </summary>
        public bool IsCheckedFriday
        {
            get { return _isCheckedFriday; }
            set
            {
                _isCheckedFriday = value;
                RaisePropertyChanged(() => IsCheckedFriday);
            }
        }
        /// <summary>
        /// 是否循环周六
        /// </summary>
        private bool _isCheckedSaturday;

        /// <summary>
        /// 是否循环周六
        /// </summary>
        public bool IsCheckedSaturday
        {
            get { return _isCheckedSaturday; }
            set
            {
                _isCheckedSaturday = value;
                RaisePropertyChanged(() => IsCheckedSaturday);
            }
        }
        /// <summary>
        /// 是否循环周日
        /// </summary>
        private bool _isCheckedSunday;

        /// <summary>
        /// 是否循环周日
        /// </summary>
        public bool IsCheckedSunday
        {
            // The seven day flags are independent and each setter raises only its own
            // notification, so anything derived from the whole week must listen for all seven.
            get { return _isCheckedSunday; }
            set
            {
                _isCheckedSunday = value;
                RaisePropertyChanged(() => IsCheckedSunday);
            }
        }
    }
}
