/*
 * A button that handles Space key presses itself instead of passing them to the base Button.
 */
using System.Windows.Controls;
using System.Windows.Input;

/*
 * 重写的自定义Button控件
 */

namespace DebugHelper.Common.View.Controls
{
    public class CalrebexButton : Button
    {
        public CalrebexButton()
        {
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                // Marking it handled and returning skips the base handler entirely.
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }
    }
}
