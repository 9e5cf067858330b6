/*
 * Saves send-data settings and a config file and reads them back. XDG_CONFIG_HOME points at a
 * fresh temporary folder for each test instance, so the user's own settings are neither read nor
 * overwritten. The constructor sets the variable, and Dispose restores the old value and deletes
 * the folder. The first test goes through two SendDataSetViewModel instances, the second through
 * FileHelp and Function.ReadConfig directly.
 */
using System;
using System.IO;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.ViewModel;
using Xunit;

namespace DebugHelper.Tests.Common
{
    /// <summary>
    /// The send-data settings and the program's config, saved and read back. The user's settings
    /// folder is pointed at a temporary one.
    /// </summary>
    public class SettingsTests : IDisposable
    {
        private readonly string home = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Kept so Dispose can put back the earlier value; null if it was unset, which removes the
        /// variable again.
        /// </summary>
        private readonly string oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public SettingsTests()
        {
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, "config"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfigHome);
            Directory.Delete(home, true);
        }

        [Fact]
        public void SendSettingsSavedInTheWindowAreReadByTheNextWindow()
        {
            var window = new SendDataSetViewModel();
            SendDataSetModel set = window.SendDataSet;
            set.TimingTime = "250";
            set.IntervalTime = "40";
            set.Dataformat = DataFormat.Combination;
            set.DataSendmode = DataSendMode.Timing;
            set.Duration = DurationType.Specified;
            set.ContinueHours = 0;
            set.ContinueMinutes = 0;
            set.TestFuncStatus = EnabledState.Enable;

            // Saving for the WiFi tool also fills the fields that tool derives from the settings.
            window.SaveCommand.Execute(ToolType.WiFi);

            // A second window reads the settings back from what the first one saved.
            SendDataSetModel read = new SendDataSetViewModel().SendDataSet;
            Assert.Equal("250", read.TimingTime);
            Assert.Equal(DataSendMode.Timing, read.DataSendmode);
            Assert.Equal(EnabledState.Enable, read.TestFuncStatus);
            // the WiFi tool's derived fields
            Assert.Equal("combine", read.WiFiDataFormat);
            Assert.True(read.TimeFlag);
            Assert.Equal(250, read.DelayTimes);
            Assert.Equal(40, read.IntervalTimes);
            // a specified duration lasts at least 10 minutes
            Assert.Equal(10, read.ContinueMinutes);
        }

        [Fact]
        public void ConfigIsReadBackAndABrokenFileReadsAsNothing()
        {
            string file = Path.Combine(home, "DebugHelper.xml");
            FileHelp.SaveFile(Function.XmlSerialize(new ConfigDataModel { Language = LanguageType.English, ToolType = ToolType.NB }), file);

            ConfigDataModel conf = Function.ReadConfig<ConfigDataModel>(file);
            Assert.Equal(LanguageType.English, conf.Language);
            Assert.Equal(ToolType.NB, conf.ToolType);

            File.WriteAllText(file, "<ConfigDataModel><Language>");
            // A cut-off XML file makes ReadConfig return null rather than a partly filled model.
            Assert.Null(Function.ReadConfig<ConfigDataModel>(file));
        }
    }
}
