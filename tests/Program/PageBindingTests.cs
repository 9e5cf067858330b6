using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Xml.Linq;
using Xunit;

namespace DebugHelper.Tests.Program
{
    /// <summary>
    /// WPF does not run here and a binding to a missing name fails silently: each page control's XAML is read
    /// against the view model its code-behind gives it, as the window would bind it.
    /// </summary>
    public class PageBindingTests
    {
        private static readonly string[] PageFolders =
        {
            "DebugHelper.Ble", "DebugHelper.GateWay", "DebugHelper.NB", "DebugHelper.WiFi", "DebugHelper.ZigBee"
        };

        // TransFile has an empty body in the first commit; the file transfer runs through ImportFile and Download.
        private static readonly string[] NoButton = { "WiFiCloudViewModel.TransFileCommand" };

        public static IEnumerable<object[]> Controls()
        {
            string root = Helpers.Language.RepositoryRoot();
            return PageFolders
                .SelectMany(folder => Directory.EnumerateFiles(Path.Combine(root, folder, "src"), "*.xaml", SearchOption.AllDirectories))
                .Where(xaml => ViewModelName(xaml) != null)
                .Select(xaml => new object[] { xaml.Substring(root.Length + 1).Replace('\\', '/') });
        }

        /// <summary>The view model the code-behind creates or casts its DataContext to.</summary>
        private static string ViewModelName(string xaml)
        {
            string code = xaml + ".cs";
            if (!File.Exists(code))
                return null;
            var match = Regex.Match(File.ReadAllText(code), @"\b(?:new|as)\s+(\w+ViewModel)\b");
            return match.Success ? match.Groups[1].Value : null;
        }

        [Theory]
        [MemberData(nameof(Controls))]
        public void ControlBindsItsViewModelsCommandsAndNamesOnlyItsMembers(string xaml)
        {
            string path = Path.Combine(Helpers.Language.RepositoryRoot(), xaml);
            string name = ViewModelName(path);
            Type viewModel = PageFolders
                .Select(folder => Assembly.Load(Regex.Replace(folder, @"^\d+_DebugHelper", "DebugHelper.")))
                .SelectMany(Types)
                .Single(t => t.Name == name);

            // Bindings of the control's own elements: those in templates and grid columns bind the rows' items.
            var elements = XDocument.Load(path).Descendants()
                .Where(e => !e.Ancestors().Any(a => a.Name.LocalName.EndsWith("Template") || a.Name.LocalName.EndsWith(".Columns")))
                .ToList();
            var bindings = elements.SelectMany(e => e.Attributes()).Select(a => Binding(a?.Value)).Where(b => b != null).ToList();

            var unknown = bindings.Where(binding => Resolve(viewModel, binding) == null).ToList();
            Assert.True(unknown.Count == 0, name + " has no " + string.Join(", ", unknown));

            // A list shows its items' DisplayMemberPath and hands the picked one to SelectedItem.
            foreach (var list in elements.Where(e => Binding((string)e.Attribute("ItemsSource")) != null))
            {
                Type item = Resolve(viewModel, Binding((string)list.Attribute("ItemsSource"))).GetInterfaces()
                    .Single(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>)).GetGenericArguments()[0];
                string shown = (string)list.Attribute("DisplayMemberPath");
                Assert.True(shown == null || Resolve(item, shown) != null, item.Name + " has no " + shown);
                string picked = Binding((string)list.Attribute("SelectedItem"));
                Assert.True(picked == null || Resolve(viewModel, picked).IsAssignableFrom(item), picked + " takes no " + item.Name);
            }

            string codeBehind = File.ReadAllText(path + ".cs");
            var unbound = viewModel.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => typeof(ICommand).IsAssignableFrom(p.PropertyType))
                .Select(p => p.Name)
                .Where(command => !bindings.Contains(command) && !codeBehind.Contains(command + ".Execute"))
                .Where(command => !NoButton.Contains(name + "." + command))
                .ToList();
            Assert.True(unbound.Count == 0, xaml + " binds none of " + string.Join(", ", unbound));
        }

        /// <summary>The assembly's types that load without WPF (its controls do not, here).</summary>
        private static IEnumerable<Type> Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        /// <summary>The path of a plain {Binding Path}, or null.</summary>
        private static string Binding(string value)
        {
            var match = Regex.Match(value ?? "", @"^\{Binding\s+(?:Path=)?([\w.]+)\s*[,}]");
            return match.Success && !Regex.IsMatch(match.Value, "ElementName|RelativeSource|Source=") ? match.Groups[1].Value : null;
        }

        /// <summary>The type the path leads to, or null where a member is missing.</summary>
        private static Type Resolve(Type type, string binding)
        {
            foreach (string part in binding.Split('.'))
            {
                var property = type?.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.Name == part);
                type = property?.PropertyType;
            }
            return type;
        }
    }
}
