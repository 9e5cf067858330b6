/*
 * Describes one temporary password entry for binding to a view. It holds four text identifiers, a
 * validity window given by a start and an end time, a one-time flag, the passcode text and its
 * TmpPasswordStatus. Every setter stores its value and then raises a property-change notification
 * through ObservableObject, with no check of the value and no comparison against the old one.
 */
using DebugHelper.ZigBee.Enum;
using GalaSoft.MvvmLight;
using System;

namespace DebugHelper.ZigBee.Model
{

    /// <summary>
    /// 临时密码类
    /// </summary>
    public class TmpPassword: ObservableObject
    {
        /// <summary>
        /// The identifiers ID, calrebexNO, ServerNO and ClockfactoryNO are all kept as text and
        /// never parsed.
        /// </summary>
        private string _id;
        /// <summary>
        /// 序号
        /// </summary>
        public string ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                RaisePropertyChanged(() => ID);
            }
        }
        private string _calrebexNO;
        /// <summary>
        /// 密语序号
        /// </summary>
        public string calrebexNO
        {
            get
            {
                return _calrebexNO;
            }
            set
            {
                _calrebexNO = value;
                // The notification carries the lower-case name calrebexNO, so bindings must use
                // that exact spelling.
                RaisePropertyChanged(() => calrebexNO);
            }
        }
        private string _serverNO;
        /// <summary>
        /// 服务器序号
        /// </summary>
        public string ServerNO
        {
            get
            {
                return _serverNO;
            }
            set
            {
                _serverNO = value;
                RaisePropertyChanged(() => ServerNO);
            }
        }
        private string _clockfactoryNO;
        /// <summary>
        /// 时钟设备序号
        /// </summary>
        public string ClockfactoryNO
        {
            get
            {
                return _clockfactoryNO;
            }
            set
            {
                _clockfactoryNO = value;
                RaisePropertyChanged(() => ClockfactoryNO);
            }
        }
        /// <summary>
        /// Both DateTime fields hold DateTime.MinValue until set, and nothing here requires the
        /// start to come before the end.
        /// </summary>
        private DateTime _startingtime;
        /// <summary>
        /// 有效起始时间
        /// </summary>
        public DateTime Startingtime
        {
            get
            {
                return _startingtime;
            }
            set
            {
                _startingtime = value;
                RaisePropertyChanged(() => Startingtime);
            }
        }
        private DateTime _terminaltime;
        /// <summary>
        /// 有效截至时间
        /// </summary>
        public DateTime Terminaltime
        {
            get
            {
                return _terminaltime;
            }
            set
            {
                _terminaltime = value;
                RaisePropertyChanged(() => Terminaltime);
            }
        }
        /// <summary>
        /// Defaults to false, so a new entry is not one-time until the flag is set.
        /// </summary>
        private bool _isdisposable;
        /// <summary>
        /// 是否一次性
        /// </summary>
        public bool Isdisposable
        {
            get
            {
                return _isdisposable;
            }
            set
            {
                _isdisposable = value;
                RaisePropertyChanged(() => Isdisposable);
            }
        }
        /// <summary>
        /// The passcode sits apart from the identifiers, so changing it raises only its own
        /// notification.
        /// </summary>
        private string _passcode;
        /// <summary>
        /// 动态密语
        /// </summary>
        public string Passcode
        {
            get
            {
                return _passcode;
            }
            set
            {
                _passcode = value;
                RaisePropertyChanged(() => Passcode);
            }
        }

        /// <summary>
        /// Holds the enum's zero value until a status is assigned.
        /// </summary>
        private TmpPasswordStatus _passcodestatus;
        /// <summary>
        /// 动态密语状态
        /// </summary>
        public TmpPasswordStatus Passcodestatus
        {
            get
            {
                return _passcodestatus;
            }
            set
            {
                _passcodestatus = value;
                // The notification is raised after the field is written, so handlers that read
                // Passcodestatus see the new status.
                RaisePropertyChanged(() => Passcodestatus);
            }
        }

    }
}
