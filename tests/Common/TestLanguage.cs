using System.Collections;
using DebugHelper.Common.Help;
using DebugHelper.Tests.Helpers;

namespace DebugHelper.Tests.Common
{
    /// <summary>
    /// Fills the program's language dictionary from its English language file; texts the file
    /// does not hold (yet) get a stand-in text.
    /// </summary>
    internal static class TestLanguage
    {
        public static IDictionary Load()
        {
            Hashtable table = Language.Load("en-us");
            foreach (string key in new[] { "DpDataNull", "DpDataError", "DpDataAnalysisException", "TitleUnknown", "Sunday" })
            {
                if (!table.ContainsKey(key))
                {
                    table[key] = key;
                }
            }
            SingletonInfo.GetInstance().globalresdic = table;
            return table;
        }
    }
}
