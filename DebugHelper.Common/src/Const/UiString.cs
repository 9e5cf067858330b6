/*
 * String constants whose values equal their own names; changing a value changes which dictionary
 * entry is looked up.
 */
namespace DebugHelper.Common.Const
{
    /// <summary>
    /// 界面文字在语言资源字典（globalresdic）中的键名
    /// </summary>
    public static class UiString
    {
        public const string Title_Equipment = "Title_Equipment";
        public const string TitleUnknown = "TitleUnknown";
        public const string Dict_CanReportAndDown = "Dict_CanReportAndDown";
        public const string Dict_OnlyReport = "Dict_OnlyReport";
        public const string Dict_OnlyDown = "Dict_OnlyDown";
        public const string ErrTip_NoSelecteDpInfo = "ErrTip_NoSelecteDpInfo";
    }
}
