/*
 * Dialog that edits a node count: the constructor seeds the spinner with the given number, and OK
 * copies the spinner value back into NodeNum before closing.
 */
using System.Windows;

namespace DebugHelper.GateWay.View
{
    public partial class ApplicationNodeNumWin : Window
    {
        public int NodeNum { get; set; }
        public ApplicationNodeNumWin(int num)
        {
            InitializeComponent();
            NodeNum = num;
            NodeNum_NumericUpDown.Value = NodeNum;
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            NodeNum = (int)NodeNum_NumericUpDown.Value.Value;
            this.Close();
        }
    }
}
