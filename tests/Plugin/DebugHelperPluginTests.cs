/*
 * Runs the plug-in's non-public Start under set loader paths, game version and plug-in registry,
 * catches the one log line it writes and parses it as JSON. The tests then read fields of that
 * line: game version, platform, timestamp and the core-mod list; the r2modman answer, which
 * follows the BepInEx root path; and the Steam answer, which follows whether SteamUser has a
 * signed-in user. Start overwrites static state on every call, so each test sets what it relies on
 * before it reads the line.
 */
extern alias plugin;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using BepInEx.Bootstrap;
using Newtonsoft.Json.Linq;
using Steamworks;
using Xunit;
using DebugHelperPlugin = plugin::DebugHelper.DebugHelper;

namespace DebugHelper.Tests.Plugin
{
    public class DebugHelperPluginTests
    {
        /// <summary>
        /// The tests treat a BepInEx root inside this folder as a plain install and one under a
        /// separate r2modman folder as r2modman.
        /// </summary>
        private static readonly string Game = Path.Combine(Path.GetTempPath(), "Game");

        // Starts the plug-in in the stand-in host as the loader and the engine do; returns its line.
        private static JObject Start(string bepInExRoot)
        {
            Paths.GameRootPath = Game;
            Paths.BepInExRootPath = bepInExRoot;
            UnityEngine.Application.version = "1.2.0-Beta";
            BepInPlugin metadata = typeof(DebugHelperPlugin).GetCustomAttribute<BepInPlugin>();
            // The plug-in is registered under the GUID from its own BepInPlugin attribute.
            // Indexing rather than Add lets a test call Start twice without a duplicate-key
            // failure.
            Chainloader.PluginInfos[metadata.GUID] = new PluginInfo { Metadata = metadata };

            var instance = new DebugHelperPlugin();
            var lines = new List<string>();
            // Every log event is kept as text, so Assert.Single below fails if Start logs nothing
            // or more than one line.
            instance.Logger.LogEvent += data => lines.Add(data.ToString());
            typeof(DebugHelperPlugin).GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(instance, null);
            return JObject.Parse(Assert.Single(lines));
        }

        [Fact]
        public void LogsTheGameAndItsCoreModsInOneJsonLine()
        {
            // This is taken before Start, so the timestamp must fall between this second and the
            // second after the line is read.
            long before = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            JObject line = Start(Path.Combine(Game, "BepInEx"));

            // The version set as 1.2.0-Beta must come back in lower case.
            Assert.Equal("1.2.0-beta", (string)line["Game Version"]);
            Assert.Equal("Linux", (string)line["Platform"]);
            Assert.Equal(JTokenType.Integer, line["Timestamp"].Type);
            Assert.InRange((long)line["Timestamp"], before, DateTimeOffset.UtcNow.ToUnixTimeSeconds());

            // Each entry is read as a name and version pair. Grouping by name keeps the first
            // version of a name listed twice, so ToDictionary cannot throw on a duplicate.
            var coreMods = line["CoreMods"].GroupBy(mod => (string)mod[0]).ToDictionary(g => g.Key, g => (string)g.First()[1]);
            Assert.Equal(GetType().Assembly.GetName().Version.ToString(), coreMods["DebugHelper.Tests"]);
            // The plug-in's own assembly is left out, as are the runtime, loader, engine and Steam
            // assemblies checked below.
            Assert.False(coreMods.ContainsKey(typeof(DebugHelperPlugin).Assembly.GetName().Name));
            foreach (string left in new[] { "mscorlib", "System", "BepInEx", "UnityEngine", "com.rlabrecque.steamworks.net" })
                Assert.False(coreMods.ContainsKey(left), left);
        }

        [Fact]
        public void AnswersR2modmanByWhereTheBepInExFolderIs()
        {
            Assert.Equal("No", (string)Start(Path.Combine(Game, "BepInEx"))["Using r2modman"]);
            Assert.Equal("Yes", (string)Start(Path.Combine(Path.GetTempPath(), "r2modman", "Default", "BepInEx"))["Using r2modman"]);
        }

        [Fact]
        public void AnswersSteamUseByWhetherSteamHasAUser()
        {
            Assert.Equal("No", (string)Start(Path.Combine(Game, "BepInEx"))["Using Steam"]);
            // A signed-in user turns the answer to Yes. The finally block clears it so later tests
            // see no user.
            SteamUser.SignedInUser = new CSteamID(76561190000000001);
            try
            {
                Assert.Equal("Yes", (string)Start(Path.Combine(Game, "BepInEx"))["Using Steam"]);
            }
            finally
            {
                SteamUser.SignedInUser = null;
            }
        }
    }
}
