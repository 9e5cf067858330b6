/*
 * Static helpers for the desktop debug tool: Windows Forms file and folder pickers, fixed save
 * paths, an appSettings lookup and a whole-file byte read. SettingPath and DataHex both build on
 * UserDataPath, a folder under the user's roaming application-data directory. SaveSettingFile
 * creates that folder before overwriting setting.xml with the given text, and SaveFile writes the
 * same way to any path the caller gives. The pickers block on ShowDialog and report a cancel as an
 * empty string for files but null for folders, so callers must test each one differently.
 */
using System.Configuration;
using System.IO;

namespace DebugHelper.Common.Help
{
    public class FileHelp
    {
        #region 打开文档类

        /// <summary>
        /// 选择文件
        /// </summary>
        /// <returns></returns>
        public static string BrowseRetFilePath()
        {
            // Single-selection dialog whose filter lists only *.json files; the part before the
            // bar, which is normally the display name, is empty.
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog()
            {
                Multiselect = false,
                Filter = "|*.json",
            };
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                return dlg.FileName;
            }
            // Cancel or close yields string.Empty, not null.
            return string.Empty;
        }
        #endregion

        #region 打开文档类

        /// <summary>
        /// 选择文件
        /// </summary>
        /// <returns></returns>
        public static string BrowseFilePath()
        {
            // No filter or multiselect is set, so every file type is shown and at most one file is
            // returned.
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                return dlg.FileName;
            }
            return string.Empty;
        }
        #endregion

        #region 保存xml文档类

        /// <summary>
        /// 本地配置数据目录
        /// </summary>
        public static string UserDataPath()
        {
            // Paths are built by string concatenation; SaveSettingFile creates the folder.
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\SampleVendor" + @"\SVDEBUG";
        }
        /// <summary>
        /// 本地配置文件路径
        /// </summary>
        public static string SettingPath()
        {
            return UserDataPath() + @"\setting.xml";
        }

        public static string DataHex()
        {
            // Lives in the same folder as setting.xml; nothing in FileHelp creates the folder for
            // this file, so writers to it rely on SaveSettingFile or their own
            // Directory.CreateDirectory.
            return UserDataPath() + @"\datahex.xml";
        }

        public static void SaveSettingFile(string str)
        {
            // FileMode.Create truncates any existing file; the folder is created when missing.
            Directory.CreateDirectory(UserDataPath());
            using (System.IO.FileStream fs = new System.IO.FileStream(SettingPath(), System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite))
            {
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fs))
                {
                    // WriteLine appends a line terminator, so the saved file holds str followed by
                    // a newline; a reader comparing content must trim it.
                    sw.WriteLine(str);
                    sw.Close();
                }
                fs.Close();
            }
        }

        /// <summary>
        /// Unlike SaveSettingFile, this does not create the target folder, so a path in a missing
        /// directory makes the FileStream constructor throw.
        /// </summary>
        public static void SaveFile(string str, string file)
        {
            using (System.IO.FileStream fs = new System.IO.FileStream(file, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite))
            {
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fs))
                {
                    sw.WriteLine(str);
                    sw.Close();
                }
                fs.Close();
            }
        }
        #endregion

        #region 根据键取配置文件的值
        /// <summary>
        /// 根据键取配置文件的值
        /// </summary>
        /// <returns></returns>
        public static string GetAppSetting(string key)
        {
            // A null or empty key returns null before the configuration is read.
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }
            // The AppSettings indexer gives null for a key absent from the config file, and that
            // null is passed on.
            object str = ConfigurationManager.AppSettings[key];
            if (str == null)
            {
                return null;
            }
            return str.ToString();
        }

        #endregion

        //文件夹选择对话框
        public static string SelectFolder()
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = "请选择需导入的文件夹";
            // Any result other than OK, such as Cancel, returns null.
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return null;
            }
            return dialog.SelectedPath;
        }

        /// <summary>
        /// 二进制文件流
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static byte[] GetBinContent(string path)
        {
            byte[] data;
            // FileMode.Open throws if the file does not exist rather than returning an empty
            // array.
            using (System.IO.FileStream fs = new System.IO.FileStream(path, FileMode.Open, FileAccess.Read))
            {
                // Reads the whole file in one ReadBytes call sized from the stream length; for
                // example, a 512-byte file gives a 512-element array.
                using (System.IO.BinaryReader br = new System.IO.BinaryReader(fs))
                {
                    //获取数据的大小
                    long numBytes = fs.Length;
                    //读取数据
                    data = br.ReadBytes((int)numBytes);
                    br.Close();
                }
                fs.Close();
            }
            return data;
        }
    }
}
