using System.Collections;
using DebugHelper.Common.Help;

namespace DebugHelper.Tests.Common
{
    /// <summary>
    /// Fills the program's language dictionary with the few texts the tested code reads.
    /// </summary>
    internal static class TestLanguage
    {
        public static void Load()
        {
            SingletonInfo.GetInstance().globalresdic = new Hashtable
            {
                { "DpDataNull", "no data" },
                { "DpDataError", "bad DP type" },
                { "DpDataAnalysisException", "DP parse error: " },
                { "TitleUnknown", "unknown" },
                { "Sunday", "Sun" },
                { "Monday", "Mon" }
            };
        }
    }
}
