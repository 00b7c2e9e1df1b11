/*
 * Lets the user edit communication settings on a working copy. On Loaded the control clones
 * CommunicationSetting and binds the copy to the grid; OK replaces the setting with the copy and
 * writes it to CommunicationSettingFile, and both buttons raise Closing. The owner must set both
 * properties before the control loads and read CommunicationSetting back after OK.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.ComponentModel;
using Zallavo.MCD.Common;


namespace Zallavo.MCD.Communication
{
    /// <summary>
    /// CommunicationSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class CommunicationSettingControl : System.Windows.Controls.UserControl
    {
        #region 内部参数
        public CommunicationSetting tempCommunicationSetting;
        #endregion

        public string CommunicationSettingFile { get; set; }

        public CommunicationSetting CommunicationSetting { get; set; }

        public event CancelEventHandler Closing; // 定义一个事件，并与事件委托关联使用


        public CommunicationSettingControl()
        {
            InitializeComponent();

            //绑定窗体事件
            BindWindowEvent();
        }


        #region Windows相关事件
        public void BindWindowEvent()
        {
           this.Loaded += CommunicationSettingControl_Loaded;
            confirmControl.CancelButtonClick += CancelButton_Click;
            confirmControl.OKButtonClick += OKButton_Click;

        }

        /// <summary>
        /// Runs on every Loaded event, so each load starts from a fresh copy of the current setting
        /// and drops earlier unsaved edits; CommunicationSetting must already be set.
        /// </summary>
        private void CommunicationSettingControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A copy with its own address and tag entries, so Cancel leaves the settings as they were.
            tempCommunicationSetting = (CommunicationSetting)CommunicationSetting.Clone();
            gridCommunicationSetting.DataContext = tempCommunicationSetting;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closing is raised with null arguments, so handlers cannot read or set Cancel.
            Closing?.Invoke(this, null);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // The property now refers to the edited copy; code still holding the old object keeps
            // the old values.
            CommunicationSetting = tempCommunicationSetting;
            SerializeXml<CommunicationSetting>.WriteXML(CommunicationSetting, CommunicationSettingFile);
            Closing?.Invoke(this, null);
        }
        #endregion

    }
}
