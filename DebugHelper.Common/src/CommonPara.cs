/*
 * Static state shared by the whole program: the logger and its output location, the current
 * configuration and data root, the display limit, the labels for the two sides in logs, DP mode
 * and OTA default constants, and the list of running communication servers. View models register a
 * server here after starting it. Function.Connect searches the same list under the same lock to
 * reuse a port's server, and StopCommunicationServer stops and empties it.
 */
using DebugHelper.Common.Enum;
using DebugHelper.Common.Model;
using log4net;
using log4net.Appender;
using log4net.Layout;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using Tuya.Module;

namespace DebugHelper.Common
{
    /// <summary>
    /// 全局参数：日志、当前配置、调试目录、DP模式与默认值
    /// </summary>
    public static class CommonPara
    {
        /// <summary>
        /// 日志（写入CalrebexDebugPath下的logs目录）
        /// </summary>
        public static ILog Log { get; } = LogManager.GetLogger(typeof(CommonPara));

        /// <summary>
        /// 当前配置
        /// </summary>
        public static ConfigDataModel CurrentConf { get; set; } = new ConfigDataModel();

        /// <summary>
        /// 程序数据根目录
        /// </summary>
        public static string RootPath { get; set; }

        private static string calrebexDebugPath;

        /// <summary>
        /// 调试数据目录；设置时日志改写到其下的logs目录，导出日志即从那里收集
        /// </summary>
        public static string CalrebexDebugPath
        {
            get { return calrebexDebugPath; }
            set
            {
                calrebexDebugPath = value;
                // Each assignment builds a new rolling appender for the given directory. Date
                // rolling starts a new file per date, and the layout writes the time, thread,
                // level padded to five characters, and message.
                var appender = new RollingFileAppender
                {
                    File = Path.Combine(value, "logs", "DebugHelper.log"),
                    AppendToFile = true,
                    RollingStyle = RollingFileAppender.RollingMode.Date,
                    Layout = new PatternLayout("%date [%thread] %-5level - %message%newline")
                };
                // ActivateOptions must run after the properties are set, so the appender opens the
                // file with them.
                appender.ActivateOptions();
                // Attaches the appender to this assembly's log4net repository, which is where the
                // Log above writes.
                log4net.Config.BasicConfigurator.Configure(LogManager.GetRepository(typeof(CommonPara).Assembly), appender);
            }
        }

        /// <summary>
        /// 信息显示最大条数
        /// </summary>
        public static int MaxShowNum { get; set; } = 500;

        /// <summary>
        /// 日志中MCU端、云端（模组端）的名称
        /// </summary>
        public static string DebugMcuName { get; set; } = "MCU";

        public static string DebugCloudName { get; set; } = "Cloud";

        /// <summary>
        /// 默认发送间隔、定时（毫秒）
        /// </summary>
        public const int DefaultSendInterval = 100;

        public const int DefaultSendTiming = 100;

        /// <summary>
        /// DP模式：可下发可上报、只上报、只下发
        /// </summary>
        public const string DpAll = "rw";

        public const string DpOnlyReport = "ro";

        public const string DpOnlyDown = "wr";

        /// <summary>
        /// OTA默认文件偏移、包大小
        /// </summary>
        public const string DefaultOtaFileOffset = "0";

        public const string DefaultOtaPackageSize = "100";

        /// <summary>
        /// 根据工具类型设置日志中两端的名称
        /// </summary>
        public static void GetDebugHelperName(ToolType type)
        {
            // Uses the enum name, so a value named X gives "X-MCU" and "X-Cloud".
            DebugMcuName = type + "-MCU";
            DebugCloudName = type + "-Cloud";
        }

        /// <summary>
        /// 已启动的通信服务（页面的MCU端、云端），Function.Connect先在其中找同一串口的服务
        /// </summary>
        internal static readonly List<CommunicationServer> CommunicationServers = new List<CommunicationServer>();

        /// <summary>
        /// 登记已启动的通信服务
        /// </summary>
        public static void SetCommunicationServer(CommunicationServer server)
        {
            lock (CommunicationServers)
            {
                // A server that Function.Connect returned again for the same port is already in
                // the list and is not added twice.
                if (!CommunicationServers.Contains(server))
                {
                    CommunicationServers.Add(server);
                }
            }
        }

        /// <summary>
        /// 停止并清除所有登记的通信服务（切换调试页面时）
        /// </summary>
        public static void StopCommunicationServer()
        {
            lock (CommunicationServers)
            {
                // Every registered server is stopped before the list is cleared. Function.Connect
                // takes the same lock, so it cannot hand out a server during this.
                CommunicationServers.ForEach(p => p.Stop());
                CommunicationServers.Clear();
            }
        }

        /// <summary>
        /// 读取程序目录下的通用字典表（GeneralDictionary.json），读不到时为null
        /// </summary>
        public static GeneralDictionaryModel GetGeneralDictionaryModel()
        {
            try
            {
                // Any read or parse failure is logged and yields null, so callers must check the
                // result.
                return JsonConvert.DeserializeObject<GeneralDictionaryModel>(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GeneralDictionary.json")));
            }
            catch (Exception ex)
            {
                Log.Error("读取通用字典表失败：" + ex);
                return null;
            }
        }
    }
}
