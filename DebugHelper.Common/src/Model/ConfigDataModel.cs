/*
 * Holds the current language and tool type; the tool type starts as WiFi, and the language starts
 * at its enum's default value.
 */
using DebugHelper.Common.Enum;

namespace DebugHelper.Common.Model
{
    public class ConfigDataModel
    {
        /// <summary>
        /// 当前语言
        /// </summary>
        public LanguageType Language { get; set; }

        /// <summary>
        /// 当前类型（WiFi/蓝牙）
        /// </summary>
        public ToolType ToolType { get; set; } = ToolType.WiFi;


    }
}
