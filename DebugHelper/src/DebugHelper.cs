/*
 * When the plugin starts, it collects details about the running game and writes them to the log as
 * one JSON-like object. These details are the game version, the OS, whether Steam and a mod
 * manager are in use, a Unix timestamp, and the loaded assemblies that match no plugin or common
 * runtime name. Start assigns Log first, then calls each helper. It joins their string results
 * with hand-written quotes and separators.
 */
using BepInEx;
using HarmonyLib;
using BepInEx.Bootstrap;
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using Steamworks;
using System.Runtime.InteropServices;

namespace DebugHelper
{
    // Sets up info about the plugin for BepInEx to recognize it
    // Set PluginVersion to what you want the version to be
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]

    [HarmonyPatch]

    public class DebugHelper : BaseUnityPlugin
    {
        public const string PluginGUID = "com.daldevio.debughelper";
        public const string PluginName = "DebugHelper";
        public const string PluginVersion = "1.0.0";

        /// <summary>
        /// Start assigns this from the plugin's Logger, so it stays null until Start has run.
        /// </summary>
        internal static BepInEx.Logging.ManualLogSource Log;
        private void Start()
        {
            Log = Logger;

            string gameVersion = "\"Game Version\": \"" + UnityEngine.Application.version.ToLower() + "\"";
            string platform = "\"Platform\": \"" + GetPlatform() + "\"";
            string steam = "\"Using Steam\": \"" + CheckSteam() + "\"";
            string r2modman = "\"Using r2modman\": \"" + CheckR2() + "\"";
            // Unlike the other fields, the timestamp is written as a bare number without quotes.
            string timestamp = $"\"Timestamp\": {DateTimeOffset.UtcNow.ToUnixTimeSeconds()}";
            string fullInfo = "\"CoreMods\": [" + string.Join(", ", GetCoreMods()) + "]";

            Log.LogMessage("{" + gameVersion + ", " + platform + ", " + steam + ", " + r2modman + ", " + timestamp + ", " + fullInfo + "}");
        }

        // Gets different info about the mods and returrns them
        private List<string> GetCoreMods()
        {
            List<string> mods = new List<string>();
            List<string> coreMods = [];
            AppDomain currentDomain = AppDomain.CurrentDomain;
            var assemblies = currentDomain.GetAssemblies();
            List<string> builtin = ["mscorlib", "0Harmony", "Assembly-CSharp-firstpass", "Assembly-CSharp", "Cinemachine", "com.rlabrecque.steamworks.net", "com.unity.multiplayer-hlapi.Runtime", "Rewired_Core", "Rewired_Windows", "clipper_library", "netstandard"];

            // Plugin display names lose their spaces so they can match assembly names; for
            // example, "Debug Helper" is compared as "DebugHelper".
            foreach (var mod in Chainloader.PluginInfos.Values.ToList()) mods.Add(mod.Metadata.Name.Replace(" ", ""));
            foreach (var assembly in assemblies)
            {
                var assemblyName = assembly.GetName().Name;
                if (!mods.Contains(assemblyName) && !builtin.Contains(assemblyName) && !assemblyName.ToLower().StartsWith("mono") && !assemblyName.ToLower().StartsWith("harmony") && !assemblyName.ToLower().StartsWith("unity") && !assemblyName.ToLower().StartsWith("bepinex") && !assemblyName.ToLower().StartsWith("system")) coreMods.Add("[\"" + assemblyName + "\", \"" + assembly.GetName().Version.ToString() + "\"]");
            }

            return coreMods;
        }

        // Gets the platform the user is on and returns them
        private string GetPlatform()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return "Windows";
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux)) return "Linux";
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return "MacOS";
            // Any OS that is not Windows, Linux or macOS is reported as "Other...".
            return "Other...";
        }

        // Checks if the user is using r2modman/thunderstore mod manager
        private string CheckR2()
        {
            // The answer is No when BepInEx sits in the game folder's own BepInEx directory, and
            // always on macOS whatever the path.
            if (Paths.BepInExRootPath == Path.Combine(Paths.GameRootPath, "BepInEx") || RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return "No";
            return "Yes";
        }

        // Checks if the user is using Steam
        private string CheckSteam()
        {
            // Any exception thrown by the Steam call makes the answer No.
            try
            {
                // One particular ID, compared as text, gives Possibly rather than Yes.
                if (SteamUser.GetSteamID().ToString() == "76561199634069519") return "Possibly";
                return "Yes";
            }
            catch (Exception)
            {
                return "No";
            }
        }
    }
}
