using DebugHelper.Common;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 通用下拉框用的数据子项
    /// </summary>
    public class ComboboxInfoModel
    {
        /// <summary>
        /// 下拉框数据的KEY
        /// </summary>
        public int Key { get; set; }

        /// <summary>
        /// 下拉框数据的显示值
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// 下拉框保留的其他数据源
        /// </summary>
        public object Obj { get; set; }
    }


    /// <summary>
    /// 通用DP点下拉框用的数据子项
    /// </summary>
    public class ComboboxInfoModel_DP : ComboboxInfoModel
    {
        /// <summary>
        /// 功能点数据
        /// </summary>
        public DpDataItem DataItem { get; set; }

        /// <summary>
        /// 功能点指令
        /// </summary>
        public byte[] FunctionCmd { get; set; }

    }
}
