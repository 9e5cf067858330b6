/*
 * Holds one process-wide object that keeps the current language resource lookup and the counters,
 * flags and values that pages share. The static initializer creates it eagerly, and callers reach
 * it only through GetInstance. Every property is a plain settable auto-property with no locking,
 * so the last writer wins.
 */
using System.Collections;

namespace DebugHelper.Common.Help
{
    /// <summary>
    /// 全局单例：当前语言资源字典与各页面共用的计数、标志
    /// </summary>
    public class SingletonInfo
    {
        /// <summary>
        /// A static readonly field is initialized once per type, so GetInstance never returns null
        /// or a second instance.
        /// </summary>
        private static readonly SingletonInfo instance = new SingletonInfo();

        /// <summary>
        /// A private constructor means the static field is the only instance.
        /// </summary>
        private SingletonInfo()
        {
        }

        public static SingletonInfo GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// 当前语言资源字典（程序中为WPF的ResourceDictionary）
        /// </summary>
        public IDictionary globalresdic { get; set; } = new Hashtable();

        /// <summary>
        /// 定时发送标志
        /// </summary>
        public bool timeingsendflag { get; set; }

        /// <summary>
        /// 临时、普通、远程密码计数
        /// </summary>
        public int tmppasswordcount { get; set; }

        public int ordinarypasswordcount { get; set; }

        public int remotepasswordcount { get; set; }

        /// <summary>
        /// 远程开锁请求的序列号
        /// </summary>
        public byte[] seqremoteopen { get; set; }

        /// <summary>
        /// ZigBee门锁MCU OTA尚未应答的分包数
        /// </summary>
        public int ZigbeeMcuDoorClockOTAFlag { get; set; }

        /// <summary>
        /// 云端生成的动态密码
        /// </summary>
        public string CloudDynamicPassword { get; set; }
    }
}
