using System.ComponentModel;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 可对下拉框进行数据处理的数据模型
    /// </summary>
    /// <typeparam name="T">选择后选择的值的类型</typeparam>
    public class ComboBoxInfoModel<T>
    {
        /// <summary>
        /// 要保存的数据
        /// </summary>
        public T Key { get; set; }

        /// <summary>
        /// 控件上显示的文字
        /// </summary>
        public string DisplayName { get; set; }
    }
}
