/*
 * Code-behind for a waiting spinner ring; it only loads its XAML markup.
 */
using System.Windows.Controls;

namespace DebugHelper.Common.View.Controls
{
    /// <summary>
    /// 等待时旋转的圆环
    /// </summary>
    public partial class CircularProgressBarUC : UserControl
    {
        public CircularProgressBarUC()
        {
            InitializeComponent();
        }
    }
}
