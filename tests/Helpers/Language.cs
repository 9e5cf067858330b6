using System.Collections;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DebugHelper.Tests.Helpers
{
    /// <summary>The program's language dictionary (001_DebugHelper/Language/*.xaml) read as XML, as the BLLs read it through globalresdic.</summary>
    public static class Language
    {
        public static Hashtable Load(string name = "zh-cn")
        {
            var table = new Hashtable();
            string file = Path.Combine(RepositoryRoot(), "001_DebugHelper", "Language", name + ".xaml");
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            if (File.Exists(file))
                foreach (var item in XDocument.Load(file).Root.Elements().Where(e => e.Attribute(x + "Key") != null))
                    table[item.Attribute(x + "Key").Value] = item.Value;
            return table;
        }

        public static string RepositoryRoot()
        {
            // BaseDirectory, not the assembly location: the runner may run a shadow copy elsewhere.
            var dir = new DirectoryInfo(System.AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "DebugHelper.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }
    }
}
