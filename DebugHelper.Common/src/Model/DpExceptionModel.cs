/*
 * Adds to DataPointModel the inputs for exception tests: a send type, an exception type and a send
 * mode, each chosen from a list of enum-keyed combo entries, plus a command being typed and a list
 * of extra commands with remarks. Enum here names the DebugHelper.Common.Enum namespace, which C#
 * lookup finds before System.Enum from the using directive. Two visibility flags choose between a
 * value combo box and a value text box, and the combo box starts shown. Each setter stores the
 * value and then calls RaisePropertyChanged for that property.
 */
using DebugHelper.Common.Model;
using GalaSoft.MvvmLight;
using System;
using System.Collections.ObjectModel;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 异常测试Model
    /// </summary>
    public class DpExceptionModel : DataPointModel
    {
        /// <summary>
        /// 下发类型列表
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<Enum.ReportModel>> _reportTypeList;

        /// <summary>
        /// 下发类型列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<Enum.ReportModel>> ReportTypeList
        {
            // Null until assigned; a bound selector matches ReportType against these entries by
            // reference, because ComboBoxInfoModel has no Equals override.
            get { return _reportTypeList; }
            set
            {
                _reportTypeList = value;
                RaisePropertyChanged(() => ReportTypeList);
            }
        }
        /// <summary>
        /// 下发类型
        /// </summary>
        private ComboBoxInfoModel<Enum.ReportModel> _reportType;
        /// <summary>
        /// 下发类型
        /// </summary>
        public ComboBoxInfoModel<Enum.ReportModel> ReportType
        {
            // Its Key holds a ReportModel value, a different enum from the ReportMode used by
            // ReportMethod below.
            get { return _reportType; }
            set
            {
                _reportType = value;
                RaisePropertyChanged(() => ReportType);
            }
        }
        /// <summary>
        /// 异常类型列表
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<Enum.ExceptionType>> _exceptionTypeList;

        /// <summary>
        /// 异常类型列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<Enum.ExceptionType>> ExceptionTypeList
        {
            // Choices for the exception type, paired with the ExceptionType selection that
            // follows.
            get { return _exceptionTypeList; }
            set
            {
                _exceptionTypeList = value;
                RaisePropertyChanged(() => ExceptionTypeList);
            }
        }
        /// <summary>
        /// 异常类型
        /// </summary>
        private ComboBoxInfoModel<Enum.ExceptionType> _exceptionType;

        /// <summary>
        /// 异常类型
        /// </summary>
        public ComboBoxInfoModel<Enum.ExceptionType> ExceptionType
        {
            // Starts null, so reading ExceptionType.Key throws until an entry is selected.
            get { return _exceptionType; }
            set
            {
                _exceptionType = value;
                RaisePropertyChanged(() => ExceptionType);
            }
        }
        /// <summary>
        /// 新增异常指令
        /// </summary>
        private string _newCmd;

        /// <summary>
        /// 新增异常指令
        /// </summary>
        public string NewCmd
        {
            // Holds only the text being typed; this setter neither appends it to ExceptionCmdList
            // nor checks its format.
            get { return _newCmd; }
            set
            {
                _newCmd = value;
                RaisePropertyChanged(() => NewCmd);
            }
        }
        /// <summary>
        /// 新增异常指令集合
        /// </summary>
        private ObservableCollection<DpExceptionInfoModel> _exceptionCmdList;

        /// <summary>
        /// 新增异常指令集合
        /// </summary>
        public ObservableCollection<DpExceptionInfoModel> ExceptionCmdList
        {
            // Replacing the collection raises this notification; adding or removing an entry is
            // reported by the collection itself.
            get { return _exceptionCmdList; }
            set
            {
                _exceptionCmdList = value;
                RaisePropertyChanged(() => ExceptionCmdList);
            }
        }
        /// <summary>
        /// DP点下拉框是否启用
        /// </summary>
        private bool _isValueComboBoxShow = true;

        /// <summary>
        /// DP点下拉框是否启用
        /// </summary>
        public bool IsValueComboBoxShow
        {
            // Starts true while IsValueTextBoxShow starts false, so a new model shows the combo
            // box. The two setters do not update each other, so switching inputs means setting
            // both; otherwise both can end up visible or both hidden.
            get { return _isValueComboBoxShow; }
            set
            {
                _isValueComboBoxShow = value;
                RaisePropertyChanged(() => IsValueComboBoxShow);
            }
        }
        /// <summary>
        /// DP点数据文本框是否启用
        /// </summary>
        private bool _isValueTextBoxShow;

        /// <summary>
        /// DP点数据文本框是否启用
        /// </summary>
        public bool IsValueTextBoxShow
        {
            get { return _isValueTextBoxShow; }
            set
            {
                _isValueTextBoxShow = value;
                RaisePropertyChanged(() => IsValueTextBoxShow);
            }
        }

        /// <summary>
        /// 下发模式列表
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<Enum.ReportMode>> _reportMethodList;

        /// <summary>
        /// 下发模式列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<Enum.ReportMode>> ReportMethodList
        {
            // Choices for the send mode, keyed by ReportMode values.
            get { return _reportMethodList; }
            set
            {
                _reportMethodList = value;
                RaisePropertyChanged(() => ReportMethodList);
            }
        }
        /// <summary>
        /// 下发模式
        /// </summary>
        private ComboBoxInfoModel<Enum.ReportMode> _reportMethod;

        /// <summary>
        /// 下发模式
        /// </summary>
        public ComboBoxInfoModel<Enum.ReportMode> ReportMethod
        {
            // Independent of ReportType: changing either selection leaves the other one as it was.
            get { return _reportMethod; }
            set
            {
                _reportMethod = value;
                RaisePropertyChanged(() => ReportMethod);
            }
        }
    }


    /// <summary>
    /// 新增异常指令子项
    /// </summary>
    public class DpExceptionInfoModel : ObservableObject
    {

        /// <summary>
        /// 新增异常指令
        /// </summary>
        private string _cmd;

        /// <summary>
        /// 新增异常指令
        /// </summary>
        public string Cmd
        {
            // Command text and remark are separate strings with no link between them, so an entry
            // can have a command and a null remark.
            get { return _cmd; }
            set
            {
                _cmd = value;
                RaisePropertyChanged(() => Cmd);
            }
        }
        /// <summary>
        /// 注释
        /// </summary>
        private string _cmdRemarks;

        /// <summary>
        /// 注释
        /// </summary>
        public string CmdRemarks
        {
            // Free text shown next to the command; it is not validated or derived from Cmd.
            get { return _cmdRemarks; }
            set
            {
                _cmdRemarks = value;
                RaisePropertyChanged(() => CmdRemarks);
            }
        }
    }
}
