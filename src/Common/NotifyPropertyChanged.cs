/*
 * Lets subclasses raise PropertyChanged with a property name, so bound views learn which value
 * changed.
 */
using System.ComponentModel;

namespace Zallavo.MCD.Common
{
    /// <summary>
    /// 属性变更通知基类，供绑定到界面的配置类继承
    /// </summary>
    public class NotifyPropertyChanged : INotifyPropertyChanged
    {
        /// <summary>
        /// 属性变更事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 通知属性已变更
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // With no handler attached, the null-conditional call raises nothing; it reads the
            // event once, so an unsubscribe between check and call cannot cause a null reference.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
