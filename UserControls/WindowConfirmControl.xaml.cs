/*
 * Re-raises the OK and Cancel buttons' clicks as the control's own OKButtonClick and
 * CancelButtonClick events, passing the sender and arguments through unchanged, so a hosting
 * window can handle confirm and cancel without reaching the buttons.
 */
using System.Windows;
using System.Windows.Controls;

namespace Zallavo.MCD.UserControls
{
    /// <summary>
    /// 窗口的确定/取消按钮
    /// </summary>
    public partial class WindowConfirmControl : UserControl
    {
        /// <summary>
        /// 确定按钮点击事件
        /// </summary>
        public event RoutedEventHandler OKButtonClick;

        /// <summary>
        /// 取消按钮点击事件
        /// </summary>
        public event RoutedEventHandler CancelButtonClick;

        public WindowConfirmControl()
        {
            InitializeComponent();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber the click is dropped.
            OKButtonClick?.Invoke(sender, e);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            CancelButtonClick?.Invoke(sender, e);
        }
    }
}
