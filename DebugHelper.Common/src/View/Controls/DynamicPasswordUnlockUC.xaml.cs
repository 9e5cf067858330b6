/*
 * Code-behind that binds a dynamic-password unlock view model and exposes MessageId. MessageId
 * passes straight through to the model's MessageCmd; the control keeps no copy of its own.
 */
using System.Windows.Controls;
using DebugHelper.Common.ViewModel;

namespace DebugHelper.Common.View.Controls
{
    /// <summary>
    /// DynamicPasswordUnlockUC.xaml 的交互逻辑：输入的动态密码和勾选的管理员密码以MessageId为令牌发给页面
    /// </summary>
    public partial class DynamicPasswordUnlockUC : UserControl
    {
        private readonly DynamicPwdUnlockViewModel viewModel = new DynamicPwdUnlockViewModel();

        public DynamicPasswordUnlockUC()
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        public string MessageId
        {
            get { return viewModel.UnlockModel.MessageCmd; }
            set { viewModel.UnlockModel.MessageCmd = value; }
        }
    }
}
