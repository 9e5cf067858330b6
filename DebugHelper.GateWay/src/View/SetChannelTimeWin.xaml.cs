/*
 * Dialog that edits one integer: settime and the numeric box start with the given value, and OK
 * copies the box back into settime.
 */
using System.Windows;
using System.Windows.Controls;

namespace DebugHelper.GateWay.View
{
    /// <summary>
    /// SetChannelTimeWin.xaml 的交互逻辑
    /// </summary>
    public partial class SetChannelTimeWin : Window
    {
        public int settime { get; set; }

        public SetChannelTimeWin(int num)
        {
            InitializeComponent();
            this.settime = num;
            channelTime_NumericUpDown.Value = settime;
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // Closing the window any other way leaves settime at its starting value.
            settime = (int)channelTime_NumericUpDown.Value;
            this.Close();
        }
    }
}
