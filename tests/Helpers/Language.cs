using System.Collections;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DebugHelper.Tests.Helpers
{
    /// <summary>The program's language dictionary (DebugHelper/Language/*.xaml) read as XML, as the BLLs read it through globalresdic.</summary>
    public static class Language
    {
        public static Hashtable Load(string name = "zh-cn")
        {
            var table = new Hashtable();
            string file = Path.Combine(RepositoryRoot(), "DebugHelper", "Language", name + ".xaml");
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            if (File.Exists(file))
                foreach (var item in XDocument.Load(file).Root.Elements().Where(e => e.Attribute(x + "Key") != null))
                    table[item.Attribute(x + "Key").Value] = item.Value;
            return table;
        }

        public static string RepositoryRoot()
        {
            // CodeBase, not Location: the runner may load a shadow copy from a temporary folder.
            var dir = new FileInfo(new System.Uri(typeof(Language).Assembly.CodeBase).LocalPath).Directory;
            while (!File.Exists(Path.Combine(dir.FullName, "DebugHelper.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }
    }
}
