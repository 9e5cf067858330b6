/*
 * Bindable form state for changing a local password. It holds member and operation types chosen
 * from int-valued lists, a password index and a password as text, and a validity window. Setting
 * StartTime also moves EndTime one year later. EndTime stays editable on its own afterwards.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.ObjectModel;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 功能类型：创建
    /// 功    能：LocalPwdChg
    /// </summary>
    public class LocalPwdChgModel : ObservableObject
    {
        /// <summary>
        /// The member and operation lists are independent. Choosing in one does not filter or reset
        /// the other.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<int>> _memberTypeList;
        /// <summary>
        /// 成员类型
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<int>> MemberTypeList
        {
            get
            {
                return _memberTypeList;
            }
            set
            {
                _memberTypeList = value;
                RaisePropertyChanged(() => this.MemberTypeList);
            }
        }

        private ComboBoxInfoModel<int> _memberType;
        /// <summary>
        /// 成员类型
        /// </summary>
        public ComboBoxInfoModel<int> MemberType
        {
            get
            {
                return _memberType;
            }
            set
            {
                _memberType = value;
                RaisePropertyChanged(() => this.MemberType);
            }
        }

        private ObservableCollection<ComboBoxInfoModel<int>> _operationTypeList;
        /// <summary>
        /// 操作类型
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<int>> OperationTypeList
        {
            get
            {
                return _operationTypeList;
            }
            set
            {
                _operationTypeList = value;
                RaisePropertyChanged(() => this.OperationTypeList);
            }
        }

        private ComboBoxInfoModel<int> _operationType;
        /// <summary>
        /// 操作类型
        /// </summary>
        public ComboBoxInfoModel<int> OperationType
        {
            get
            {
                return _operationType;
            }
            set
            {
                _operationType = value;
                RaisePropertyChanged(() => this.OperationType);
            }
        }

        /// <summary>
        /// Kept as text. Nothing here checks that it is numeric or within any range.
        /// </summary>
        private string _userPasswordNo;
        /// <summary>
        /// 用户密码索引
        /// </summary>
        public string UserPasswordNo
        {
            get
            {
                return _userPasswordNo;
            }
            set
            {
                _userPasswordNo = value;
                RaisePropertyChanged(() => this.UserPasswordNo);
            }
        }

        private string _userPassword;
        /// <summary>
        /// 用户密码
        /// </summary>
        public string UserPassword
        {
            get
            {
                return _userPassword;
            }
            set
            {
                _userPassword = value;
                RaisePropertyChanged(() => this.UserPassword);
            }
        }

        /// <summary>
        /// Field initializers bypass the setters. At construction both times come from separate
        /// reads of DateTime.Now, so they differ by moments rather than by a year.
        /// </summary>
        private DateTime _startTime = DateTime.Now;
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                return this._startTime;
            }
            set
            {
                this._startTime = value;
                // EndTime is assigned through its property before StartTime notifies, so EndTime's
                // change event fires first. AddYears keeps month and day where it can, so a 29
                // February start gives an end on 28 February.
                this.EndTime = value.AddYears(1);
                RaisePropertyChanged(() => this.StartTime);
            }
        }

        private DateTime _endTime = DateTime.Now;
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndTime
        {
            get
            {
                return this._endTime;
            }
            set
            {
                // Setting EndTime never touches StartTime and is not checked against it, so an end
                // earlier than the start is accepted.
                this._endTime = value;
                RaisePropertyChanged(() => this.EndTime);
            }
        }
    }
}
