/*
 * Appends timestamped, thread-tagged records to one log file whose path is static and shared by
 * the whole process. Create or the constructor set that path. Every public Write and WriteLine
 * overload goes through the private Write. That method opens the file with shared access and locks
 * a byte range at the current end with FileStream.Lock. It then writes the record there. A static
 * dictionary of locked ranges lets writers in this process step past ranges that others have
 * already claimed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.IO;

namespace ElleLin
{
    /// <summary>
    /// CalrebexLoger日志类
    /// </summary>
    public class CalrebexLoger
    {
        /// <summary>
        /// Static, so every instance and every static call log to one path. An empty value makes
        /// Write pick its fallback path on the next call.
        /// </summary>
        private static string _fileName = "";
        /// <summary>
        /// Keyed by file offset, with the locked length as the value. Entries are added and never
        /// removed, and concurrent writers access it only while holding a lock on the dictionary.
        /// </summary>
        private static Dictionary<long, long> lockDic = new Dictionary<long, long>();

        /// <summary>
        /// 打印日志文件名
        /// </summary>
        public static string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                _fileName = value;
            }
        }
        
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="fileName">文件名：可全路径或相对路径</param>
        public CalrebexLoger(string fileName)
        {
            // Assigns the shared static path, so a second logger also redirects the output of
            // every earlier one.
            _fileName = fileName;
        }
        
        /// <summary>
        /// 创建文件
        /// </summary>
        /// <param name="fileName">文件名：可全路径或相对路径</param>
        public static void Create(string fileName)
        {
            // Stored before the existence check, so later writes go to this path even when the
            // file already exists. An existing file is left as it is and is not truncated.
            _fileName = fileName;
            if (!File.Exists(fileName))/*如果文件不存在*/
            {
                //创建文件 
                using (FileStream fs = File.Create(fileName))
                {
                    fs.Close();
                }
            }
        }
        
        /// <summary>
        /// 打印函数
        /// </summary>
        /// <param name="content">日志内容</param>
        /// <param name="newLine">是否需要新建行</param>
        private static void Write(string content, string newLine)
        {
            // When no file name is set, the log falls back to the Calrebex folder under the user's
            // ApplicationData and the file cloudLog.txt.
            if (string.IsNullOrEmpty(_fileName))
            {
                if (!Directory.Exists(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\Calrebex"))
                    Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\Calrebex");
                _fileName = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\Calrebex\\cloudLog.txt";
                Create(_fileName);
            }
            else
                Create(_fileName);

            // FileShare.ReadWrite lets other streams keep the file open at the same time.
            // Placement of records then relies on the range lock taken below.
            using (FileStream fs = new FileStream(_fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite, 8, FileOptions.Asynchronous))
            {
                string strTId = Thread.CurrentThread.ManagedThreadId.ToString();
                // A record reads "[threadId:time] content" followed by the line ending. For
                // example, thread 7 writing "ok" gives "[7:<time>] ok". The text is encoded with
                // the system default encoding.
                byte[] data = System.Text.Encoding.Default.GetBytes("[" + strTId + ":" + GetSystemTime() + "] " + content + newLine);
                bool canLock = true;
                long dataLenth = data.Length;
                long seekPosition = 0;
                // When the file is non-empty, the first pass moves seekPosition to its end. The
                // next pass locks dataLenth bytes there and records the range in lockDic.
                while (canLock)
                {
                    try
                    {
                        if (seekPosition >= fs.Length)
                        {
                            fs.Lock(seekPosition, dataLenth);
                            lock (lockDic) { lockDic[seekPosition] = dataLenth; }
                            canLock = false;
                        }
                        else
                        {
                            seekPosition = fs.Length;
                        }
                    }
                    catch (Exception)
                    {
                        // Lock throws on a range that overlaps one already locked. Walking the
                        // recorded ranges moves past them: an entry {100: 40} advances offset 100
                        // to 140. If there is no entry at the offset, the same offset is retried.
                        lock (lockDic)
                        {
                            while (lockDic.ContainsKey(seekPosition))
                            {
                                seekPosition = seekPosition + lockDic[seekPosition];
                            }
                        }
                    }
                }
                // Once the claimed offset passes 5,000,000 bytes, all earlier content is discarded
                // and this record becomes the first one in the file.
                if (seekPosition > 5000000)
                {
                    fs.SetLength(0);
                    seekPosition = 0;
                }
                fs.Seek(seekPosition, SeekOrigin.Begin);
                fs.Write(data, 0, data.Length);
                fs.Close();
            }
        }

        /// <summary>
        /// 打印换行日志
        /// </summary>
        /// <param name="content"></param>
        public static void WriteLine(string content)
        {
            Write(content, Environment.NewLine);
        }

        /// <summary>
        /// 打印字节数据，换行
        /// </summary>
        /// <param name="data"></param>
        /// <param name="len"></param>
        public static void WriteLine(byte[] data, int len)
        {
            string str = ToHexString(data, len);
            Write(str, Environment.NewLine);
        }

        /// <summary>
        /// 打印无换行日志
        /// </summary>
        /// <param name="content"></param>
        public static void Write(string content)
        {
            Write(content, "");
        }
        
        /// <summary>
        /// 获取系统时间
        /// </summary>
        /// <returns></returns>
        public static string GetSystemTime()
        {
            return DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss.fff");
        }

        /// <summary>
        /// Returns an empty string for null input. Each of the first len bytes becomes two
        /// uppercase hex digits and a space, so {0x1F, 0xA0} with len 2 gives "1F A0 ". A len
        /// larger than bytes.Length makes the indexing throw.
        /// </summary>
        public static string ToHexString(byte[] bytes, int len)
        {
            string result = string.Empty;
            if (bytes != null)
            {
                StringBuilder strB = new StringBuilder();
                for (int i = 0; i < len; i++)
                {
                    strB.Append(bytes[i].ToString("X2") + " ");
                }
                result = strB.ToString();
            }
            return result;
        }
    }
}
