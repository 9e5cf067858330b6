// Stand-in for BepInEx (the host program that loads plug-ins into a Unity game): the plug-in
// attribute and base class, its log source, the loader's table of plug-ins and the folders.
// The loader itself is not rebuilt: a host program fills these in and starts the plug-in.
using System;
using System.Collections.Generic;

namespace BepInEx
{
    // Marks a plug-in class with its unique ID and name.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string guid, string name, string version)
        {
            GUID = guid;
            Name = name;
        }

        public string GUID { get; }

        public string Name { get; }
    }

    // The base of every plug-in: a Unity script component with its own log source.
    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        // Public here so that the host can listen to what the plug-in logs.
        public Logging.ManualLogSource Logger { get; } = new Logging.ManualLogSource();
    }

    // What the loader knows of a loaded plug-in.
    public class PluginInfo
    {
        public BepInPlugin Metadata { get; set; }
    }

    // The folders the host program runs in; the host sets them at start-up.
    public static class Paths
    {
        // The BepInEx folder, in the game folder or in a mod manager's profile.
        public static string BepInExRootPath { get; set; }

        // The game's folder.
        public static string GameRootPath { get; set; }
    }
}

namespace BepInEx.Bootstrap
{
    // The loader's table of loaded plug-ins, by GUID; the host registers each plug-in here.
    public static class Chainloader
    {
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new Dictionary<string, PluginInfo>();
    }
}

namespace BepInEx.Logging
{
    // A plug-in's log: each message goes to those listening on LogEvent.
    public class ManualLogSource
    {
        public event Action<object> LogEvent;

        public void LogMessage(object data)
        {
            LogEvent?.Invoke(data);
        }
    }
}
