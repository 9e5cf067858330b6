/*
 * Window that lists any sequence in its DataList grid by using it directly as the items source,
 * without copying it.
 */
using System.Collections.Generic;
using System.Windows;

namespace DebugHelper.Common.View.Windows
{
    /// <summary>
    /// 以表格列出显示控件收到的帧消息
    /// </summary>
    public partial class ShowDataWin : Window
    {
        public ShowDataWin()
        {
            InitializeComponent();
        }

        public void ShowList<T>(IEnumerable<T> list)
        {
            DataList.ItemsSource = list;
        }
    }
}
