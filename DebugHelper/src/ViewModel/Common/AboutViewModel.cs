/*
 * Backs the About window. The constructor reads the version parts to display, and the close
 * command sends a Messenger notification that the hosting view is expected to act on. The view
 * model does not close any window itself.
 */
using DebugHelper.Common;
using DebugHelper.Model.Common;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Reflection;
using System.Windows;
namespace DebugHelper.ViewModel.Common
{
    public class AboutViewModel : ViewModelBase
    {
        private AboutModel _aboutMcuModel;
        public AboutModel AboutData
        {
            get { return _aboutMcuModel; }
            set
            {
                _aboutMcuModel = value;
                RaisePropertyChanged(() => AboutData);
            }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public AboutViewModel()
        {
            _aboutMcuModel = new AboutModel();
            var version = Application.ResourceAssembly.GetName().Version.ToString();
            _aboutMcuModel.ToolVer = version.Substring(0, version.LastIndexOf("."));
            _aboutMcuModel.BuildVer = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Build.ToString();
            _aboutMcuModel.RevisionVer = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Revision.ToString();
        }
        private RelayCommand _closeCommond;
        /// <summary>
        /// 关闭About
        /// </summary>
        public RelayCommand CloseCommond
        {
            get
            {
                if (_closeCommond == null)
                {
                    // When no command has been assigned through the setter, each read of the
                    // property builds a new RelayCommand bound to CloseWin.
                    return new RelayCommand(this.CloseWin);
                }
                return _closeCommond;
            }
            set { _closeCommond = value; }
        }
        /// <summary>
        /// 关闭About窗体
        /// </summary>
        private void CloseWin()
        {
            // The payload is an empty string. Only the CloseAbout token matters to whoever is
            // registered for it.
            Messenger.Default.Send("", MessengerCmd.CloseAbout);
        }
    }
}
