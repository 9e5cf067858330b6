/*
 * Drives the main window. At construction it builds a table that maps each ToolType to the
 * assembly, namespace and class of its page. It then makes sure the settings folder and two XML
 * files exist, loads the saved configuration into CommonPara.CurrentConf, merges the matching
 * language dictionary, and shows the page for the saved tool type in MyControlFrame. Commands
 * switch the language or the tool page, open configured URLs, copy out log files, and ask other
 * views through Messenger to open dialogs. CommonPara and SingletonInfo carry the state that the
 * other steps read, so the order of the constructor calls matters.
 */
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace DebugHelper.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// The language dictionary most recently merged into the application resources. The
        /// language switches remove and replace it.
        /// </summary>
        private ResourceDictionary resdic;
        /// <summary>
        /// Full path of the XML configuration file. Create assigns it, and it must be set before
        /// SetResource or SaveConfigInfo runs.
        /// </summary>
        private string confFile;
        /// <summary>
        /// key 工具类型，value 工具集合
        /// </summary>
        private System.Collections.Generic.Dictionary<ToolType, ToolAssemblyModel> pageDict;

        private MainWindowModel _mainModel = null;
        public MainWindowModel MainModel
        {
            get { return _mainModel; }
            set
            {
                _mainModel = value;
                RaisePropertyChanged(() => MainModel);
            }
        }

        /// <summary>
        /// 初始化 MainViewModel 类的新实例。
        /// </summary>
        public MainViewModel()
        {
            // The steps run in dependency order. Create sets confFile, which SetResource reads to
            // fill CommonPara.CurrentConf and the global resource dictionary. LoadFuncPage then
            // needs pageDict, CurrentConf, the dictionary and _mainModel.
            try
            {
                InitPageDict();
                InitMaxShowNum();
                this._mainModel = new MainWindowModel();
                // A missing or empty iotUrl setting is not checked here. OpenMainPage reports it
                // when the command runs.
                _mainModel.IotUrl = DebugHelper.Common.Help.FileHelp.GetAppSetting("iotUrl");
                Create();
                SetResource();
                // At startup MyControlFrame is still null, so LoadFuncPage loads the page even
                // though the type equals the saved ToolType.
                LoadFuncPage(CommonPara.CurrentConf.ToolType);
            }
            catch (Exception ex)
            {
                // Any exception from the steps above stops the remaining steps. It is logged and
                // its message is sent for display, and the constructor still completes.
                CommonPara.Log.Error("初始化加载页面出错：" + ex);
                Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
            }
        }
        /// <summary>
        /// 初始化最大信息显示条数
        /// </summary>
        private void InitMaxShowNum()
        {
            try
            {
                // Reads maxShowNum from the application settings. When it is absent or empty,
                // CommonPara.MaxShowNum keeps whatever value it already has.
                var maxStr = DebugHelper.Common.Help.FileHelp.GetAppSetting("maxShowNum");
                if (string.IsNullOrEmpty(maxStr))
                {
                    CommonPara.Log.Warn("信息展示最大条数：maxShowNum未设置");
                    return;
                }
                // A value such as "abc" makes int.Parse throw a FormatException. The catch below
                // logs it and MaxShowNum is left unchanged.
                var maxNum = int.Parse(maxStr);
                // Only positive values are applied. "0" or "-5" are ignored without a log entry.
                if (maxNum > 0)
                {
                    CommonPara.MaxShowNum = maxNum;
                }
            }
            catch (Exception ex)
            {
                CommonPara.Log.Error("信息展示最大条数，maxShowNum数据错误：" + ex);
            }
          
        }
        private void InitPageDict()
        {
            // Builds a new dictionary on each call. Add throws if a ToolType appears twice, so
            // each key may be listed only once.
            pageDict = new System.Collections.Generic.Dictionary<ToolType, ToolAssemblyModel>();
            // UARTCommon and ZigBeePowerController below both map to the same ZigbeePage class, so
            // either type shows the same page.
            pageDict.Add(ToolType.UARTCommon, new ToolAssemblyModel()
            {
                AssemblyName = "DebugHelper.ZigBee",
                NameSpace = "DebugHelper.ZigBee.View.MCUCommon",
                ClassName = "ZigbeePage"
            });
            pageDict.Add(ToolType.ZigbeeDoorLock, new ToolAssemblyModel()
            {
                AssemblyName = "DebugHelper.ZigBee",
                NameSpace = "DebugHelper.ZigBee.View.DoorLock",
                ClassName = "ZigbeeDoorLockPage"
            });
            pageDict.Add(ToolType.ZigBeePowerController, new ToolAssemblyModel()
            {
                AssemblyName = "DebugHelper.ZigBee",
                NameSpace = "DebugHelper.ZigBee.View.MCUCommon",
                ClassName = "ZigbeePage"
            });
            pageDict.Add(ToolType.ZigBeeApartmentDoorLock, new ToolAssemblyModel()
            {
                AssemblyName = "DebugHelper.ZigBee",
                NameSpace = "DebugHelper.ZigBee.View.DoorLock",
                ClassName = "ZigBeeApartmentDoorLockPage"
            });
            pageDict.Add(ToolType.Gateway, new ToolAssemblyModel()
            {
                AssemblyName = "DebugHelper.GateWay",
                NameSpace = "DebugHelper.GateWay.View",
                ClassName = "GateWayPage"
            });

            pageDict.Add(ToolType.BLEDoorLock, new ToolAssemblyModel()
            {
                AssemblyName = "DebugHelper.Ble",
                NameSpace = "DebugHelper.Ble.View.DoorLock",
                ClassName = "BLEDoorLockPage"
            });
            pageDict.Add(ToolType.BLE, new ToolAssemblyModel()
            {
                AssemblyName = "DebugHelper.Ble",
                NameSpace = "DebugHelper.Ble.View",
                ClassName = "BLEPage"
            });
            pageDict.Add(ToolType.BLEMesh, new ToolAssemblyModel()
            {
                AssemblyName = "DebugHelper.Ble",
                NameSpace = "DebugHelper.Ble.View",
                ClassName = "BLEMeshPage"
            });

            pageDict.Add(ToolType.WiFi, new ToolAssemblyModel()
            {
                AssemblyName = "DebugHelper.WiFi",
                NameSpace = "DebugHelper.WiFi.View",
                ClassName = "WiFiPage"
            });
            pageDict.Add(ToolType.WiFiDoorLock, new ToolAssemblyModel()
            {
                AssemblyName = "DebugHelper.WiFi",
                NameSpace = "DebugHelper.WiFi.View",
                ClassName = "DoorLockPage"
            });
            pageDict.Add(ToolType.WiFiLowPower, new ToolAssemblyModel()
            {
                AssemblyName = "DebugHelper.WiFi",
                NameSpace = "DebugHelper.WiFi.View",
                ClassName = "LowPowerPage"
            });

            pageDict.Add(ToolType.NB, new ToolAssemblyModel()
            {
                AssemblyName = "DebugHelper.NB",
                NameSpace = "DebugHelper.NB.View",
                ClassName = "NBPage"
            });
        }
        /// <summary>
        /// Bound by the view to host the current tool page. LoadFuncPage replaces it with a new
        /// Frame on every successful switch.
        /// </summary>
        private Frame _myControlFrame;
        public Frame MyControlFrame
        {
            get { return _myControlFrame; }
            set
            {
                _myControlFrame = value;
                RaisePropertyChanged(() => MyControlFrame);
            }
        }

        private RelayCommand languageCnCommand;
        private RelayCommand languageUsCommand;
        private RelayCommand sendDataSetCommand;
        private RelayCommand<ToolType> loadPageCommand;
        private RelayCommand openUrlCommand;
        private RelayCommand aboutCommand;
        private RelayCommand helpDocCommand;
        private RelayCommand upgradeCommand;
        private RelayCommand exportLogCommand;
        private RelayCommand linkageSheetCommand;
        /// <summary>
        /// Like the other command properties, this returns a new RelayCommand on each read while no
        /// command has been assigned through the setter.
        /// </summary>
        public RelayCommand LanguageCnCommand
        {
            get
            {
                if (languageCnCommand == null)
                {
                    return new RelayCommand(this.LanguageCn);
                }
                return languageCnCommand;
            }
            set { languageCnCommand = value; }
        }

        public RelayCommand LanguageUsCommand
        {
            get
            {
                if (languageUsCommand == null)
                {
                    return new RelayCommand(this.LangeuageEn);
                }
                return languageUsCommand;
            }
            set { languageUsCommand = value; }
        }

        public RelayCommand SendDataSetCommand
        {
            get
            {
                if (sendDataSetCommand == null)
                {
                    return new RelayCommand(this.SendDataSet);
                }
                return sendDataSetCommand;
            }
            set { sendDataSetCommand = value; }
        }

        /// <summary>
        /// The ToolType parameter comes from the view's CommandParameter and is passed straight to
        /// LoadFuncPage.
        /// </summary>
        public RelayCommand<ToolType> LoadPageCommand
        {
            get
            {
                if (loadPageCommand == null)
                {
                    return new RelayCommand<ToolType>(this.LoadPage);
                }
                return loadPageCommand;
            }
            set { loadPageCommand = value; }
        }
        public RelayCommand OpenUrlCommand
        {
            get
            {
                if (openUrlCommand == null)
                {
                    return new RelayCommand(this.OpenMainPage);
                }
                return openUrlCommand;
            }
            set { openUrlCommand = value; }
        }

        public RelayCommand AboutCommand
        {
            get
            {
                if (aboutCommand == null)
                {
                    return new RelayCommand(OpenAbout);
                }
                return aboutCommand;
            }
            set
            {
                aboutCommand = value;
            }
        }
        public RelayCommand HelpDocCommand
        {
            get
            {
                if (helpDocCommand == null)
                {
                    return new RelayCommand(ToHelpDoc);
                }
                return helpDocCommand;
            }
            set
            {
                helpDocCommand = value;
            }
        }

        public RelayCommand UpgradeCommand
        {
            get
            {
                if (upgradeCommand == null)
                {
                    return new RelayCommand(UpgradeSoftware);
                }
                return upgradeCommand;
            }
            set { upgradeCommand = value; }
        }

        public RelayCommand ExportLogCommand
        {
            get
            {
                if (exportLogCommand == null)
                {
                    return new RelayCommand(ExportLog);
                }
                return exportLogCommand;
            }
            set { exportLogCommand = value; }
        }

        public RelayCommand LinkageSheetCommand
        {
            get
            {
                if (linkageSheetCommand == null)
                {
                    return new RelayCommand(ToLinkageSheet);
                }
                return linkageSheetCommand;
            }
            set
            {
                linkageSheetCommand = value;
            }
        }
        private void Create()
        {
            // The root folder and its subfolder sit under the roaming application-data directory.
            // CalrebexDebugPath holds the configuration file, and the log export reads from under
            // it.
            CommonPara.RootPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Calrebex";
            CommonPara.CalrebexDebugPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Calrebex\\DRALATRA";

            // CreateDirectory also builds missing parent folders, so the second check alone would
            // create both. The two checks keep the steps explicit.
            if (!System.IO.Directory.Exists(CommonPara.RootPath))
            {
                System.IO.Directory.CreateDirectory(CommonPara.RootPath);
            }
            if (!System.IO.Directory.Exists(CommonPara.CalrebexDebugPath))
            {
                System.IO.Directory.CreateDirectory(CommonPara.CalrebexDebugPath);
            }
            // confFile must be assigned here before SetResource reads it.
            confFile = System.IO.Path.Combine(CommonPara.CalrebexDebugPath, "DebugHelper.xml");

            // On first run, writes a serialized default SendDataSetModel to the path given by
            // SettingPath. An existing file is left untouched.
            if (!System.IO.File.Exists(DebugHelper.Common.Help.FileHelp.SettingPath()))
            {
                var ms = new SendDataSetModel();
                var info = DebugHelper.Common.Help.Function.XmlSerialize<SendDataSetModel>(ms);
                DebugHelper.Common.Help.FileHelp.SaveSettingFile(info);
            }
            // Writes a default ConfigDataModel only when the file is missing. An existing but
            // empty file is handled later in SetResource.
            if (!System.IO.File.Exists(confFile))
            {
                var ms = new ConfigDataModel();
                var info = DebugHelper.Common.Help.Function.XmlSerialize<ConfigDataModel>(ms);
                DebugHelper.Common.Help.FileHelp.SaveFile(info, confFile);
            }
        }

        private void SetResource()
        {
            // ReadConfig returns null for an empty file. That case is replaced with defaults,
            // which are written back so the next start reads a valid file.
            CommonPara.CurrentConf = DebugHelper.Common.Help.Function.ReadConfig<ConfigDataModel>(confFile);
            if (CommonPara.CurrentConf == null)
            {
                CommonPara.Log.Info("程序启动时，DebugHelper.xml文件内容为空，采用默认配置");
                CommonPara.CurrentConf = new ConfigDataModel();
                SaveConfigInfo();
            }
            resdic = new ResourceDictionary();
            string lng = string.Empty;
            // Any language value other than English falls back to the Chinese dictionary.
            if (CommonPara.CurrentConf.Language == LanguageType.English)
            {
                lng = "Language/en-us.xaml";
            }
            else
            {
                lng = "Language/zh-cn.xaml";
            }
            // The URI is relative, so it resolves against the application's own resources.
            resdic.Source = new Uri(lng, UriKind.RelativeOrAbsolute);
            //应用程序资源字典中的资源会优先于主题中的资源而被解析引用
            Application.Current.Resources.MergedDictionaries.Add(resdic);
            // Other code reads localized strings through SingletonInfo.globalresdic, so it must
            // point at the dictionary just merged.
            SingletonInfo.GetInstance().globalresdic = resdic;
        }

        private void LanguageCn()
        {
            // Returns early when Chinese is already active. This also keeps the removal below from
            // taking out a different dictionary.
            if(CommonPara.CurrentConf.Language == LanguageType.Chinese)
            {
                return;
            }
            // Assumes the language dictionary is the last merged dictionary, as SetResource and
            // the language switches leave it. Anything merged after it would be removed instead.
            Application.Current.Resources.MergedDictionaries.Remove(Application.Current.Resources.MergedDictionaries.Last());
            resdic = new ResourceDictionary();
            resdic.Source = new Uri("Language/zh-cn.xaml", UriKind.RelativeOrAbsolute);
            Application.Current.Resources.MergedDictionaries.Add(resdic);
            SingletonInfo.GetInstance().globalresdic = resdic;

            // The language is stored in CurrentConf before the file is written, so the next start
            // loads zh-cn.xaml in SetResource.
            CommonPara.CurrentConf.Language = LanguageType.Chinese;

            SaveConfigInfo();

            //Save
            CommonPara.CurrentConf.Language = LanguageType.Chinese;
            var info = DebugHelper.Common.Help.Function.XmlSerialize<ConfigDataModel>(CommonPara.CurrentConf);
            DebugHelper.Common.Help.FileHelp.SaveFile(info, confFile);

            // Tells registered listeners about the change. ComboboxShowCmd is a literal token,
            // while ChangeLanguage carries the new LanguageType.
            Messenger.Default.Send("1", "ComboboxShowCmd");
            Messenger.Default.Send<LanguageType>(LanguageType.Chinese, MessengerCmd.ChangeLanguage);
            CommonPara.GetDebugHelperName(CommonPara.CurrentConf.ToolType);
            // Re-reads the protocol name from the newly merged dictionary so the top bar shows it
            // in the new language.
            SetShowProtocolName();
        }

        private void LangeuageEn()
        {
            if(CommonPara.CurrentConf.Language == LanguageType.English)
            {
                return;
            }
            // Mirrors LanguageCn with the en-us dictionary. The same rule applies: the last merged
            // dictionary must be the language one.
            Application.Current.Resources.MergedDictionaries.Remove(Application.Current.Resources.MergedDictionaries.Last());
            resdic = new ResourceDictionary();
            resdic.Source = new Uri("Language/en-us.xaml", UriKind.RelativeOrAbsolute);
            Application.Current.Resources.MergedDictionaries.Add(resdic);
            SingletonInfo.GetInstance().globalresdic = resdic;

            CommonPara.CurrentConf.Language = LanguageType.English;

            SaveConfigInfo();
            //Save
            CommonPara.CurrentConf.Language = LanguageType.English;
            var info = DebugHelper.Common.Help.Function.XmlSerialize<ConfigDataModel>(CommonPara.CurrentConf);
            DebugHelper.Common.Help.FileHelp.SaveFile(info, confFile);


            Messenger.Default.Send("1", "ComboboxShowCmd"); 
            Messenger.Default.Send<LanguageType>(LanguageType.English, MessengerCmd.ChangeLanguage);
            CommonPara.GetDebugHelperName(CommonPara.CurrentConf.ToolType);
            SetShowProtocolName();
        }

        private void SaveConfig(string value)
        {
            Configuration con;
            con = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // OpenExeConfiguration with ConfigurationUserLevel.None opens the application's own
            // config file, and Save writes it back. The defalueLanguage key must already exist in
            // appSettings.
            con.AppSettings.Settings["defalueLanguage"].Value = value;
            con.Save();
        }

        private void SendDataSet()
        {
            // Sends the current tool type, so the listener can open the send-data settings view
            // for that tool.
            Messenger.Default.Send<ToolType>(CommonPara.CurrentConf.ToolType, MessengerCmd.SendDataSetViewShow);
        }

        private void LoadFuncPage(ToolType type)
        {
            // Every error path shows the localized ToolTypeErr text. That key must exist in both
            // language files, or the indexer gives null and ToString throws.
            if (pageDict == null || pageDict.Count <= 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ToolTypeErr"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            // A ToolType missing from pageDict is reported and nothing changes, including the
            // current page and the saved configuration.
            if (!pageDict.ContainsKey(type))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ToolTypeErr"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            // Assembly.Load throws if the assembly cannot be found, and that exception propagates.
            // CreateInstance returns null if the class name does not match, so the full name is
            // built as NameSpace + "." + ClassName.
            Object objAssembly = Assembly.Load(pageDict[type].AssemblyName)
                                            .CreateInstance(pageDict[type].NameSpace + "."
                                                            + pageDict[type].ClassName);
            // The page is swapped only when the type differs from the saved one or no frame exists
            // yet. For example, choosing the already active tool after startup creates the
            // instance but leaves it unused.
            if (objAssembly != null && !(type == CommonPara.CurrentConf.ToolType && MyControlFrame!=null))//如果与原先的工具选型不同才需要操作
            {
                // Communication is stopped before the old page is replaced, so nothing from the
                // previous tool keeps running behind the new page.
                CommonPara.StopCommunicationServer();//点击切换调试选型的时候，直接把服务停止
                // A new Frame replaces the old one. The setter raises the change, and the view
                // then shows the new content.
                MyControlFrame = new Frame() { Content = objAssembly };
                //切换工具成功 并且保存当前工具选项
                CommonPara.CurrentConf.ToolType = type;
                // The type is saved right away, so the next start opens the same tool through the
                // constructor's LoadFuncPage call.
                SaveConfigInfo();
                CommonPara.GetDebugHelperName(type);
                SetShowProtocolName();
                //强制垃圾回收
                GC.Collect();
            }
        }

        /// <summary>
        /// 设置顶部栏中所持协议名称
        /// </summary>
        private void SetShowProtocolName()
        {
            // Maps the saved tool type to a localized protocol label. ZigBeePowerController has no
            // case of its own, so it falls to the default and shows TitleUnknown.
            switch (CommonPara.CurrentConf.ToolType)
            {
                case ToolType.UARTCommon:
                    MainModel.CurrentProtocol = SingletonInfo.GetInstance().globalresdic["ZigBeeGeneralProtocol"].ToString();
                    break;
                case ToolType.ZigbeeDoorLock:
                    MainModel.CurrentProtocol = SingletonInfo.GetInstance().globalresdic["ZigBeeLockProtocol"].ToString();
                    break;
                case ToolType.ZigBeeApartmentDoorLock:
                    MainModel.CurrentProtocol = MainModel.CurrentProtocol = SingletonInfo.GetInstance().globalresdic["ZigBeeApartmentLockProtocol"].ToString();
                    break;
                case ToolType.BLEDoorLock:
                    MainModel.CurrentProtocol = MainModel.CurrentProtocol = SingletonInfo.GetInstance().globalresdic["BLELockProtocol"].ToString();
                    break;
                case ToolType.BLE:
                    MainModel.CurrentProtocol = MainModel.CurrentProtocol = SingletonInfo.GetInstance().globalresdic["BLESingleGeneralProtocol"].ToString();
                    break;
                case ToolType.BLEMesh:
                    MainModel.CurrentProtocol = MainModel.CurrentProtocol = SingletonInfo.GetInstance().globalresdic["BLEMeshGeneralProtocol"].ToString();
                    break;
                case ToolType.WiFi:
                    MainModel.CurrentProtocol = MainModel.CurrentProtocol = SingletonInfo.GetInstance().globalresdic["WiFiGeneralProtocol"].ToString();
                    break;
                case ToolType.WiFiDoorLock:
                    MainModel.CurrentProtocol = MainModel.CurrentProtocol = SingletonInfo.GetInstance().globalresdic["WiFiLockProtocol"].ToString();
                    break;
                case ToolType.WiFiLowPower:
                    MainModel.CurrentProtocol = MainModel.CurrentProtocol = SingletonInfo.GetInstance().globalresdic["WiFiLowPowerProtocol"].ToString();
                    break;
                case ToolType.Gateway:
                    MainModel.CurrentProtocol = MainModel.CurrentProtocol = SingletonInfo.GetInstance().globalresdic["GatewayProtocol"].ToString();
                    break;
                case ToolType.NB:
                    MainModel.CurrentProtocol = MainModel.CurrentProtocol = SingletonInfo.GetInstance().globalresdic["NBGeneralProtocol"].ToString();
                    break;
                // Any unlisted type shows the TitleUnknown text from the current language
                // dictionary.
                default:
                    MainModel.CurrentProtocol = MainModel.CurrentProtocol = SingletonInfo.GetInstance().globalresdic["TitleUnknown"].ToString();
                    break;
            }
        }


        private void LoadPage(ToolType type)
        {
            // Adds nothing to LoadFuncPage, so the rules above apply. Here exceptions are not
            // caught by the constructor's handler.
            LoadFuncPage(type);
        }

        /// <summary>
        /// 打开IOT网址
        /// </summary>
        private void OpenMainPage()
        {
            try
            {
                // An empty or missing IotUrl shows the UrlIsNull message instead of calling
                // Process.Start.
                if(string.IsNullOrEmpty(MainModel.IotUrl))
                {
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["UrlIsNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                    return;
                }
                // Passes the URL to Process.Start. A failure to start it is caught below, shown,
                // and logged.
                Process.Start(MainModel.IotUrl);

            }
            catch (Exception ex)
            {
                Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
                CommonPara.Log.Error("打开IOT网址失败：" + ex);
            }
        }

        /// <summary>
        /// 打开关于窗体
        /// </summary>
        private void OpenAbout()
        {
            Messenger.Default.Send("", MessengerCmd.OpenAboutPage);
        }

        /// <summary>
        /// 打开帮助文档
        /// </summary>
        private void ToHelpDoc()
        {
            try
            {
                // The help URL is read from application settings on every call, so a changed
                // setting takes effect without reloading this view model.
                var helpDoc = DebugHelper.Common.Help.FileHelp.GetAppSetting("helpDocUrl");
                if(string.IsNullOrEmpty(helpDoc))
                {
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["HelpDocNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                    return;
                }
                Process.Start(helpDoc);
            }
            catch (Exception ex)
            {
                Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
                CommonPara.Log.Error("打开帮助网址失败：" + ex);
            }
        }

        /// <summary>
        /// 升级调试助手
        /// </summary>
        private void UpgradeSoftware()
        {
            Messenger.Default.Send("", MessengerCmd.UpgradeSoftware);
        }

        /// <summary>
        /// 导出调试日志
        /// </summary>
        private void ExportLog()
        {
            // An empty result from the folder picker returns without any message.
            var savePath = DebugHelper.Common.Help.FileHelp.SelectFolder();
            if (string.IsNullOrEmpty(savePath))
            {
                return;
            }
            // This must match the logs folder under CalrebexDebugPath that Create sets up.
            var logFoldPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Calrebex\\DRALATRA\\logs";

            // A missing log folder and an empty one both show the LogNull message.
            if (!System.IO.Directory.Exists(logFoldPath))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["LogNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(logFoldPath);
            System.IO.FileInfo[] files = di.GetFiles();
            if (files.Length == 0) {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["LogNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            foreach (var item in files)
            {
                // Copies each file into the chosen folder by name, overwriting any file with the
                // same name there.
                System.IO.File.Copy(item.FullName, System.IO.Path.Combine(savePath, item.Name), true);
            }
            Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["LogSuc"].ToString(), MessengerCmd.SendCommonMessageShow);
            // Opens the copy of the last file in the array returned by GetFiles.
            Process.Start(System.IO.Path.Combine(savePath, files[files.Length - 1].Name));
        }

        /// <summary>
        /// 跳转至联动工单
        /// </summary>
        private void ToLinkageSheet()
        {
            try
            {
                // Same pattern as ToHelpDoc. The linkageSheet setting is read, its absence is
                // reported as LinkageSheetNull, and a failure to launch it is caught and logged.
                var url = DebugHelper.Common.Help.FileHelp.GetAppSetting("linkageSheet");
                if (string.IsNullOrEmpty(url))
                {
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["LinkageSheetNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                    return;
                }
                Process.Start(url);
            }
            catch (Exception ex)
            {
                Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
                CommonPara.Log.Error("打开联动工单网址失败：" + ex);
            }
        }
        private void SaveConfigInfo()
        {
            // Serializes the whole CurrentConf and overwrites confFile. Every caller that changes
            // CurrentConf saves through this method or the same two calls.
            var info = DebugHelper.Common.Help.Function.XmlSerialize<ConfigDataModel>(CommonPara.CurrentConf);
            DebugHelper.Common.Help.FileHelp.SaveFile(info, confFile);
        }
    }
}
