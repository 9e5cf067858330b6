// Stand-in for the host program (BepInEx's loader in a Unity game), reduced to its part in
// starting the plug-in: it sets the folders and the game's version, registers the plug-in as
// the loader does, creates it and calls its Start as the engine would, and prints what it logged.
using System;
using System.IO;
using System.Reflection;
using BepInEx;
using BepInEx.Bootstrap;

namespace PluginHost
{
    internal static class Program
    {
        private static void Main()
        {
            Paths.GameRootPath = Directory.GetCurrentDirectory();
            Paths.BepInExRootPath = Path.Combine(Paths.GameRootPath, "BepInEx");
            UnityEngine.Application.version = "1.0.0";

            Type type = typeof(DebugHelper.DebugHelper);
            BepInPlugin metadata = type.GetCustomAttribute<BepInPlugin>();
            Chainloader.PluginInfos[metadata.GUID] = new PluginInfo { Metadata = metadata };

            var plugin = (BaseUnityPlugin)Activator.CreateInstance(type);
            plugin.Logger.LogEvent += data => Console.WriteLine("[Message:" + metadata.Name + "] " + data);
            type.GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(plugin, null);
        }
    }
}
