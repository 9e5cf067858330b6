/*
 * Gathers every dictionary key the program reads and checks it against the two language files.
 * Keys come from three places: literal resdic indexers in C# sources, the DecCode of each entry in
 * the general dictionary model, and DynamicResource names in XAML outside Language folders. The
 * Chinese file must hold no duplicate key, the English file must hold the same key set, and every
 * gathered key must be in the Chinese file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using DebugHelper.Common;
using Xunit;

namespace DebugHelper.Tests.Program
{
    public class LanguageFilesTests
    {
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        [Fact]
        public void BothLanguageFilesHoldEveryKeyTheCodeReads()
        {
            var root = new DirectoryInfo(Helpers.Language.RepositoryRoot());

            // Literal keys of globalresdic and of the local copies named resdic.
            var lookup = new Regex("resdic\\s*\\[\\s*\"([^\"]+)\"\\s*\\]");
            // Build output and git folders are skipped, so generated copies of sources add no
            // keys.
            var codeKeys = root.EnumerateFiles("*.cs", SearchOption.AllDirectories)
                .Where(f => !Regex.IsMatch(f.FullName, @"[\\/](obj|bin|\.git)[\\/]"))
                .SelectMany(f => lookup.Matches(File.ReadAllText(f.FullName)).Cast<Match>())
                .Select(m => m.Groups[1].Value)
                .Distinct()
                .ToList();
            // This stops a regex that matches nothing from letting the final check pass on an
            // empty list.
            Assert.NotEmpty(codeKeys);
            // Keys the pages read through the general dictionary beside the program.
            var dic = CommonPara.GetGeneralDictionaryModel();
            // The Operation entries under each AdminPwdManage entry are added as well as the
            // entries themselves.
            codeKeys.AddRange(dic.NoticeDic.Concat(dic.DevNetStatus).Concat(dic.DynamicPwdCheck).Concat(dic.AdminPwdManage)
                .Concat(dic.AdminPwdManage.SelectMany(p => p.Operation)).Select(p => p.DecCode));

            // Captions the XAML takes from the dictionary.
            var caption = new Regex("\\{DynamicResource\\s+(\\w+)\\s*\\}");
            // Language folders are left out here because those files define the keys rather than
            // use them.
            codeKeys.AddRange(root.EnumerateFiles("*.xaml", SearchOption.AllDirectories)
                .Where(f => !Regex.IsMatch(f.FullName, @"[\\/](obj|bin|\.git|Language)[\\/]"))
                .SelectMany(f => caption.Matches(File.ReadAllText(f.FullName)).Cast<Match>())
                .Select(m => m.Groups[1].Value));

            var zh = Keys(Path.Combine(root.FullName, "DebugHelper", "Language", "zh-cn.xaml"));
            var en = Keys(Path.Combine(root.FullName, "DebugHelper", "Language", "en-us.xaml"));
            Assert.Equal(zh.Count, zh.Distinct().Count());
            // Sorting both lists compares them as key sets in any order. Since the Chinese list
            // was just shown to have no duplicates, a duplicate in the English file fails here on
            // length.
            Assert.Equal(zh.OrderBy(k => k), en.OrderBy(k => k));
            // Coverage is checked only against the Chinese file, and the equal key sets above
            // extend it to the English one.
            Assert.Empty(codeKeys.Except(zh));
        }

        private static List<string> Keys(string file)
        {
            // An element without an x:Key attribute yields a null entry.
            return XDocument.Load(file).Root.Elements()
                .Select(e => (string)e.Attribute(Xaml + "Key"))
                .ToList();
        }
    }
}
