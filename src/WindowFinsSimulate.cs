/*
 * Operator window of the simulated PLC. The constructor restores the saved IDs, extra info and
 * times into the controls, and then, on load and on every control change, the whole control state
 * is copied into the attached CommunicationSimulate. finsSimulate must be assigned before the
 * window loads, because changes made while it is null are dropped. A user's close only hides the
 * window.
 */
using System;
using System.Windows.Forms;

namespace Zallavo.MCD.Communication
{
    /// <summary>
    /// 模拟PLC的操作窗口：操作员在此设置触发、无效信号和通讯异常，并查看软件回写的数据
    /// </summary>
    public partial class WindowFinsSimulate : Form
    {
        /// <summary>
        /// 窗口控制的模拟通讯
        /// </summary>
        public CommunicationSimulate finsSimulate;

        public WindowFinsSimulate()
        {
            InitializeComponent();

            //读取上次保存的ID和时间
            txtCurrStackID.Text = Properties.Settings.Default.CurrStackIDStr;
            txtCurrStackExtInfo.Text = Properties.Settings.Default.CurrStackExtInfoStr;
            txtPreStackID.Text = Properties.Settings.Default.PreStackIDStr;
            txtPreStackExtInfo.Text = Properties.Settings.Default.PreStackExtInfoStr;
            txtNextStackID.Text = Properties.Settings.Default.NextStackIDStr;
            txtNextStackExtInfo.Text = Properties.Settings.Default.NextStackExtInfoStr;
            // NumericUpDown rejects a saved value outside its 0 to 10000 range with an
            // ArgumentOutOfRangeException.
            numCV1Time.Value = Properties.Settings.Default.CV1Time;
            numPhotoTime.Value = Properties.Settings.Default.PhotoTime;

            //-1表示触发所有点位，其余为点位序号
            cboCameraType.Items.Add("All");
            // Item 0 is All, so the item for node n sits at index n + 1.
            for (int i = 0; i < CommunicationSetting.InspectionNodeCount; i++)
            {
                cboCameraType.Items.Add(i.ToString());
            }
            cboCameraType.SelectedIndex = 0;
        }

        /// <summary>
        /// 停止循环触发
        /// </summary>
        public void StopLoop()
        {
            // This raises CheckedChanged, so Control_Changed passes LoopTrigger false on, and no
            // other radio button becomes checked.
            rdoLoopTrigger.Checked = false;
        }

        #region 窗体事件
        private void WindowFinsSimulate_Load(object sender, EventArgs e)
        {
            // The constructor's assignments already fired Control_Changed while finsSimulate was
            // null, so the full state is pushed here.
            Control_Changed(sender, e);
        }

        /// <summary>
        /// 把界面上的设置写入模拟通讯，循环线程从中读取
        /// </summary>
        private void Control_Changed(object sender, EventArgs e)
        {
            if (finsSimulate == null)
            {
                return;
            }
            finsSimulate.LoopTrigger = rdoLoopTrigger.Checked;
            finsSimulate.Invalid = rdoInvalid.Checked;
            finsSimulate.CommunicationAbnormal = rdoCommunicationAbnormal.Checked;
            finsSimulate.CV1Time = Convert.ToInt16(numCV1Time.Value);
            finsSimulate.PhotoTime = Convert.ToInt16(numPhotoTime.Value);
            // Shifts the list index back by one: index 0 (All) gives -1, and index 3 gives node 2.
            finsSimulate.CameraTypeIndex = (short)(cboCameraType.SelectedIndex - 1);
            finsSimulate.CurrStackCanTrig = chkCurrStackCanTrig.Checked;
            finsSimulate.OrderTargetID = chkOrderTargetID.Checked;
            finsSimulate.CurrStackIDStr = txtCurrStackID.Text;
            finsSimulate.CurrStackExtInfoStr = txtCurrStackExtInfo.Text;
            finsSimulate.PreStackIDStr = txtPreStackID.Text;
            finsSimulate.PreStackExtInfoStr = txtPreStackExtInfo.Text;
            finsSimulate.NextStackIDStr = txtNextStackID.Text;
            finsSimulate.NextStackExtInfoStr = txtNextStackExtInfo.Text;
        }

        private void btnTrigger_Click(object sender, EventArgs e)
        {
            //单次触发
            finsSimulate.GetTrigger = true;
        }

        private void WindowFinsSimulate_FormClosing(object sender, FormClosingEventArgs e)
        {
            //关闭窗口只隐藏，下次连接时再显示
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
        #endregion
    }
}
