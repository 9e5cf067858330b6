namespace DebugHelper.Model
{
    /// <summary>
    /// 工具配置对象模型,通过工具类型，动态加载工具
    /// </summary>
    public class ToolAssemblyModel
    {
        /// <summary>
        /// 程序集名称
        /// </summary>
        public string AssemblyName { get; set; }

        /// <summary>
        /// 命名空间
        /// </summary>
        public string NameSpace { get; set; }
        /// <summary>
        /// 类名称
        /// </summary>
        public string ClassName { get; set; }
    }
}
