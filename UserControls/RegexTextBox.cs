using System.Windows.Controls;

namespace Zallavo.MCD.UserControls
{
    /// <summary>
    /// 参数输入文本框，界面只绑定其Text
    /// </summary>
    public class RegexTextBox : TextBox
    {
    }
}
