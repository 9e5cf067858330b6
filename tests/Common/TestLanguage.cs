using System.Collections;
using DebugHelper.Common.Help;
using DebugHelper.Tests.Helpers;

namespace DebugHelper.Tests.Common
{
    /// <summary>Fills the program's language dictionary from its English language file.</summary>
    internal static class TestLanguage
    {
        public static IDictionary Load()
        {
            Hashtable table = Language.Load("en-us");
            SingletonInfo.GetInstance().globalresdic = table;
            return table;
        }
    }
}
