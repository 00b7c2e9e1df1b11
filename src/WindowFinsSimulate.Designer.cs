namespace Zallavo.MCD.Communication
{
    partial class WindowFinsSimulate
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblCurrStackIDCaption = new System.Windows.Forms.Label();
            this.txtCurrStackID = new System.Windows.Forms.TextBox();
            this.lblCurrStackExtInfoCaption = new System.Windows.Forms.Label();
            this.txtCurrStackExtInfo = new System.Windows.Forms.TextBox();
            this.lblPreStackIDCaption = new System.Windows.Forms.Label();
            this.txtPreStackID = new System.Windows.Forms.TextBox();
            this.lblPreStackExtInfoCaption = new System.Windows.Forms.Label();
            this.txtPreStackExtInfo = new System.Windows.Forms.TextBox();
            this.lblNextStackIDCaption = new System.Windows.Forms.Label();
            this.txtNextStackID = new System.Windows.Forms.TextBox();
            this.lblNextStackExtInfoCaption = new System.Windows.Forms.Label();
            this.txtNextStackExtInfo = new System.Windows.Forms.TextBox();
            this.lblCV1TimeCaption = new System.Windows.Forms.Label();
            this.numCV1Time = new System.Windows.Forms.NumericUpDown();
            this.lblPhotoTimeCaption = new System.Windows.Forms.Label();
            this.numPhotoTime = new System.Windows.Forms.NumericUpDown();
            this.lblCameraTypeCaption = new System.Windows.Forms.Label();
            this.cboCameraType = new System.Windows.Forms.ComboBox();
            this.chkCurrStackCanTrig = new System.Windows.Forms.CheckBox();
            this.chkOrderTargetID = new System.Windows.Forms.CheckBox();
            this.rdoStop = new System.Windows.Forms.RadioButton();
            this.rdoLoopTrigger = new System.Windows.Forms.RadioButton();
            this.rdoInvalid = new System.Windows.Forms.RadioButton();
            this.rdoCommunicationAbnormal = new System.Windows.Forms.RadioButton();
            this.btnTrigger = new System.Windows.Forms.Button();
            this.lblCountCaption = new System.Windows.Forms.Label();
            this.lblCount = new System.Windows.Forms.Label();
            this.lblSoftStatus = new System.Windows.Forms.Label();
            this.lblTransportOK = new System.Windows.Forms.Label();
            this.lblPlateResult = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.numCV1Time)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPhotoTime)).BeginInit();
            this.SuspendLayout();
            // 
            // lblCurrStackIDCaption
            // 
            this.lblCurrStackIDCaption.AutoSize = true;
            this.lblCurrStackIDCaption.Location = new System.Drawing.Point(12, 18);
            this.lblCurrStackIDCaption.Name = "lblCurrStackIDCaption";
            this.lblCurrStackIDCaption.Text = "当前ID:";
            // 
            // txtCurrStackID
            // 
            this.txtCurrStackID.Location = new System.Drawing.Point(110, 15);
            this.txtCurrStackID.Name = "txtCurrStackID";
            this.txtCurrStackID.Size = new System.Drawing.Size(310, 21);
            this.txtCurrStackID.TabIndex = 0;
            this.txtCurrStackID.TextChanged += new System.EventHandler(this.Control_Changed);
            // 
            // lblCurrStackExtInfoCaption
            // 
            this.lblCurrStackExtInfoCaption.AutoSize = true;
            this.lblCurrStackExtInfoCaption.Location = new System.Drawing.Point(12, 48);
            this.lblCurrStackExtInfoCaption.Name = "lblCurrStackExtInfoCaption";
            this.lblCurrStackExtInfoCaption.Text = "当前附加信息:";
            // 
            // txtCurrStackExtInfo
            // 
            this.txtCurrStackExtInfo.Location = new System.Drawing.Point(110, 45);
            this.txtCurrStackExtInfo.Name = "txtCurrStackExtInfo";
            this.txtCurrStackExtInfo.Size = new System.Drawing.Size(310, 21);
            this.txtCurrStackExtInfo.TabIndex = 1;
            this.txtCurrStackExtInfo.TextChanged += new System.EventHandler(this.Control_Changed);
            // 
            // lblPreStackIDCaption
            // 
            this.lblPreStackIDCaption.AutoSize = true;
            this.lblPreStackIDCaption.Location = new System.Drawing.Point(12, 78);
            this.lblPreStackIDCaption.Name = "lblPreStackIDCaption";
            this.lblPreStackIDCaption.Text = "前ID:";
            // 
            // txtPreStackID
            // 
            this.txtPreStackID.Location = new System.Drawing.Point(110, 75);
            this.txtPreStackID.Name = "txtPreStackID";
            this.txtPreStackID.Size = new System.Drawing.Size(310, 21);
            this.txtPreStackID.TabIndex = 2;
            this.txtPreStackID.TextChanged += new System.EventHandler(this.Control_Changed);
            // 
            // lblPreStackExtInfoCaption
            // 
            this.lblPreStackExtInfoCaption.AutoSize = true;
            this.lblPreStackExtInfoCaption.Location = new System.Drawing.Point(12, 108);
            this.lblPreStackExtInfoCaption.Name = "lblPreStackExtInfoCaption";
            this.lblPreStackExtInfoCaption.Text = "前附加信息:";
            // 
            // txtPreStackExtInfo
            // 
            this.txtPreStackExtInfo.Location = new System.Drawing.Point(110, 105);
            this.txtPreStackExtInfo.Name = "txtPreStackExtInfo";
            this.txtPreStackExtInfo.Size = new System.Drawing.Size(310, 21);
            this.txtPreStackExtInfo.TabIndex = 3;
            this.txtPreStackExtInfo.TextChanged += new System.EventHandler(this.Control_Changed);
            // 
            // lblNextStackIDCaption
            // 
            this.lblNextStackIDCaption.AutoSize = true;
            this.lblNextStackIDCaption.Location = new System.Drawing.Point(12, 138);
            this.lblNextStackIDCaption.Name = "lblNextStackIDCaption";
            this.lblNextStackIDCaption.Text = "后ID:";
            // 
            // txtNextStackID
            // 
            this.txtNextStackID.Location = new System.Drawing.Point(110, 135);
            this.txtNextStackID.Name = "txtNextStackID";
            this.txtNextStackID.Size = new System.Drawing.Size(310, 21);
            this.txtNextStackID.TabIndex = 4;
            this.txtNextStackID.TextChanged += new System.EventHandler(this.Control_Changed);
            // 
            // lblNextStackExtInfoCaption
            // 
            this.lblNextStackExtInfoCaption.AutoSize = true;
            this.lblNextStackExtInfoCaption.Location = new System.Drawing.Point(12, 168);
            this.lblNextStackExtInfoCaption.Name = "lblNextStackExtInfoCaption";
            this.lblNextStackExtInfoCaption.Text = "后附加信息:";
            // 
            // txtNextStackExtInfo
            // 
            this.txtNextStackExtInfo.Location = new System.Drawing.Point(110, 165);
            this.txtNextStackExtInfo.Name = "txtNextStackExtInfo";
            this.txtNextStackExtInfo.Size = new System.Drawing.Size(310, 21);
            this.txtNextStackExtInfo.TabIndex = 5;
            this.txtNextStackExtInfo.TextChanged += new System.EventHandler(this.Control_Changed);
            // 
            // lblCV1TimeCaption
            // 
            this.lblCV1TimeCaption.AutoSize = true;
            this.lblCV1TimeCaption.Location = new System.Drawing.Point(12, 203);
            this.lblCV1TimeCaption.Name = "lblCV1TimeCaption";
            this.lblCV1TimeCaption.Text = "CV1时间(ms):";
            // 
            // numCV1Time
            // 
            this.numCV1Time.Location = new System.Drawing.Point(110, 200);
            this.numCV1Time.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numCV1Time.Name = "numCV1Time";
            this.numCV1Time.Size = new System.Drawing.Size(80, 21);
            this.numCV1Time.TabIndex = 6;
            this.numCV1Time.ValueChanged += new System.EventHandler(this.Control_Changed);
            // 
            // lblPhotoTimeCaption
            // 
            this.lblPhotoTimeCaption.AutoSize = true;
            this.lblPhotoTimeCaption.Location = new System.Drawing.Point(220, 203);
            this.lblPhotoTimeCaption.Name = "lblPhotoTimeCaption";
            this.lblPhotoTimeCaption.Text = "拍照时间(ms):";
            // 
            // numPhotoTime
            // 
            this.numPhotoTime.Location = new System.Drawing.Point(320, 200);
            this.numPhotoTime.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numPhotoTime.Name = "numPhotoTime";
            this.numPhotoTime.Size = new System.Drawing.Size(80, 21);
            this.numPhotoTime.TabIndex = 7;
            this.numPhotoTime.ValueChanged += new System.EventHandler(this.Control_Changed);
            // 
            // lblCameraTypeCaption
            // 
            this.lblCameraTypeCaption.AutoSize = true;
            this.lblCameraTypeCaption.Location = new System.Drawing.Point(12, 238);
            this.lblCameraTypeCaption.Name = "lblCameraTypeCaption";
            this.lblCameraTypeCaption.Text = "触发点位:";
            // 
            // cboCameraType
            // 
            this.cboCameraType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboCameraType.Location = new System.Drawing.Point(110, 235);
            this.cboCameraType.Name = "cboCameraType";
            this.cboCameraType.Size = new System.Drawing.Size(80, 20);
            this.cboCameraType.TabIndex = 8;
            this.cboCameraType.SelectedIndexChanged += new System.EventHandler(this.Control_Changed);
            // 
            // chkCurrStackCanTrig
            // 
            this.chkCurrStackCanTrig.AutoSize = true;
            this.chkCurrStackCanTrig.Checked = true;
            this.chkCurrStackCanTrig.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkCurrStackCanTrig.Location = new System.Drawing.Point(220, 237);
            this.chkCurrStackCanTrig.Name = "chkCurrStackCanTrig";
            this.chkCurrStackCanTrig.TabIndex = 9;
            this.chkCurrStackCanTrig.Text = "当前堆垛触发";
            this.chkCurrStackCanTrig.UseVisualStyleBackColor = true;
            this.chkCurrStackCanTrig.CheckedChanged += new System.EventHandler(this.Control_Changed);
            // 
            // chkOrderTargetID
            // 
            this.chkOrderTargetID.AutoSize = true;
            this.chkOrderTargetID.Location = new System.Drawing.Point(330, 237);
            this.chkOrderTargetID.Name = "chkOrderTargetID";
            this.chkOrderTargetID.TabIndex = 10;
            this.chkOrderTargetID.Text = "ID递减";
            this.chkOrderTargetID.UseVisualStyleBackColor = true;
            this.chkOrderTargetID.CheckedChanged += new System.EventHandler(this.Control_Changed);
            // 
            // rdoStop
            // 
            this.rdoStop.AutoSize = true;
            this.rdoStop.Checked = true;
            this.rdoStop.Location = new System.Drawing.Point(12, 272);
            this.rdoStop.Name = "rdoStop";
            this.rdoStop.TabIndex = 11;
            this.rdoStop.TabStop = true;
            this.rdoStop.Text = "停止";
            this.rdoStop.UseVisualStyleBackColor = true;
            this.rdoStop.CheckedChanged += new System.EventHandler(this.Control_Changed);
            // 
            // rdoLoopTrigger
            // 
            this.rdoLoopTrigger.AutoSize = true;
            this.rdoLoopTrigger.Location = new System.Drawing.Point(70, 272);
            this.rdoLoopTrigger.Name = "rdoLoopTrigger";
            this.rdoLoopTrigger.TabIndex = 12;
            this.rdoLoopTrigger.TabStop = true;
            this.rdoLoopTrigger.Text = "循环触发";
            this.rdoLoopTrigger.UseVisualStyleBackColor = true;
            this.rdoLoopTrigger.CheckedChanged += new System.EventHandler(this.Control_Changed);
            // 
            // rdoInvalid
            // 
            this.rdoInvalid.AutoSize = true;
            this.rdoInvalid.Location = new System.Drawing.Point(150, 272);
            this.rdoInvalid.Name = "rdoInvalid";
            this.rdoInvalid.TabIndex = 13;
            this.rdoInvalid.TabStop = true;
            this.rdoInvalid.Text = "无效信号";
            this.rdoInvalid.UseVisualStyleBackColor = true;
            this.rdoInvalid.CheckedChanged += new System.EventHandler(this.Control_Changed);
            // 
            // rdoCommunicationAbnormal
            // 
            this.rdoCommunicationAbnormal.AutoSize = true;
            this.rdoCommunicationAbnormal.Location = new System.Drawing.Point(230, 272);
            this.rdoCommunicationAbnormal.Name = "rdoCommunicationAbnormal";
            this.rdoCommunicationAbnormal.TabIndex = 14;
            this.rdoCommunicationAbnormal.TabStop = true;
            this.rdoCommunicationAbnormal.Text = "通讯异常";
            this.rdoCommunicationAbnormal.UseVisualStyleBackColor = true;
            this.rdoCommunicationAbnormal.CheckedChanged += new System.EventHandler(this.Control_Changed);
            // 
            // btnTrigger
            // 
            this.btnTrigger.Location = new System.Drawing.Point(330, 268);
            this.btnTrigger.Name = "btnTrigger";
            this.btnTrigger.Size = new System.Drawing.Size(90, 25);
            this.btnTrigger.TabIndex = 15;
            this.btnTrigger.Text = "单次触发";
            this.btnTrigger.UseVisualStyleBackColor = true;
            this.btnTrigger.Click += new System.EventHandler(this.btnTrigger_Click);
            // 
            // lblCountCaption
            // 
            this.lblCountCaption.AutoSize = true;
            this.lblCountCaption.Location = new System.Drawing.Point(12, 305);
            this.lblCountCaption.Name = "lblCountCaption";
            this.lblCountCaption.Text = "触发次数:";
            // 
            // lblCount
            // 
            this.lblCount.AutoSize = true;
            this.lblCount.Location = new System.Drawing.Point(110, 305);
            this.lblCount.Name = "lblCount";
            this.lblCount.Text = "0";
            // 
            // lblSoftStatus
            // 
            this.lblSoftStatus.AutoSize = true;
            this.lblSoftStatus.Location = new System.Drawing.Point(12, 330);
            this.lblSoftStatus.Name = "lblSoftStatus";
            this.lblSoftStatus.Text = "Soft offline";
            // 
            // lblTransportOK
            // 
            this.lblTransportOK.AutoSize = true;
            this.lblTransportOK.Location = new System.Drawing.Point(12, 355);
            this.lblTransportOK.Name = "lblTransportOK";
            this.lblTransportOK.Text = "Transport OK :";
            // 
            // lblPlateResult
            // 
            this.lblPlateResult.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblPlateResult.Location = new System.Drawing.Point(12, 380);
            this.lblPlateResult.Name = "lblPlateResult";
            this.lblPlateResult.Size = new System.Drawing.Size(408, 170);
            // 
            // WindowFinsSimulate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(434, 562);
            this.Controls.Add(this.lblPlateResult);
            this.Controls.Add(this.lblTransportOK);
            this.Controls.Add(this.lblSoftStatus);
            this.Controls.Add(this.lblCount);
            this.Controls.Add(this.lblCountCaption);
            this.Controls.Add(this.btnTrigger);
            this.Controls.Add(this.rdoCommunicationAbnormal);
            this.Controls.Add(this.rdoInvalid);
            this.Controls.Add(this.rdoLoopTrigger);
            this.Controls.Add(this.rdoStop);
            this.Controls.Add(this.chkOrderTargetID);
            this.Controls.Add(this.chkCurrStackCanTrig);
            this.Controls.Add(this.cboCameraType);
            this.Controls.Add(this.lblCameraTypeCaption);
            this.Controls.Add(this.numPhotoTime);
            this.Controls.Add(this.lblPhotoTimeCaption);
            this.Controls.Add(this.numCV1Time);
            this.Controls.Add(this.lblCV1TimeCaption);
            this.Controls.Add(this.txtNextStackExtInfo);
            this.Controls.Add(this.lblNextStackExtInfoCaption);
            this.Controls.Add(this.txtNextStackID);
            this.Controls.Add(this.lblNextStackIDCaption);
            this.Controls.Add(this.txtPreStackExtInfo);
            this.Controls.Add(this.lblPreStackExtInfoCaption);
            this.Controls.Add(this.txtPreStackID);
            this.Controls.Add(this.lblPreStackIDCaption);
            this.Controls.Add(this.txtCurrStackExtInfo);
            this.Controls.Add(this.lblCurrStackExtInfoCaption);
            this.Controls.Add(this.txtCurrStackID);
            this.Controls.Add(this.lblCurrStackIDCaption);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "WindowFinsSimulate";
            this.Text = "PLC模拟";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WindowFinsSimulate_FormClosing);
            this.Load += new System.EventHandler(this.WindowFinsSimulate_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numCV1Time)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPhotoTime)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblCurrStackIDCaption;
        internal System.Windows.Forms.TextBox txtCurrStackID;
        private System.Windows.Forms.Label lblCurrStackExtInfoCaption;
        internal System.Windows.Forms.TextBox txtCurrStackExtInfo;
        private System.Windows.Forms.Label lblPreStackIDCaption;
        internal System.Windows.Forms.TextBox txtPreStackID;
        private System.Windows.Forms.Label lblPreStackExtInfoCaption;
        internal System.Windows.Forms.TextBox txtPreStackExtInfo;
        private System.Windows.Forms.Label lblNextStackIDCaption;
        internal System.Windows.Forms.TextBox txtNextStackID;
        private System.Windows.Forms.Label lblNextStackExtInfoCaption;
        internal System.Windows.Forms.TextBox txtNextStackExtInfo;
        private System.Windows.Forms.Label lblCV1TimeCaption;
        internal System.Windows.Forms.NumericUpDown numCV1Time;
        private System.Windows.Forms.Label lblPhotoTimeCaption;
        internal System.Windows.Forms.NumericUpDown numPhotoTime;
        private System.Windows.Forms.Label lblCameraTypeCaption;
        internal System.Windows.Forms.ComboBox cboCameraType;
        internal System.Windows.Forms.CheckBox chkCurrStackCanTrig;
        internal System.Windows.Forms.CheckBox chkOrderTargetID;
        internal System.Windows.Forms.RadioButton rdoStop;
        internal System.Windows.Forms.RadioButton rdoLoopTrigger;
        internal System.Windows.Forms.RadioButton rdoInvalid;
        internal System.Windows.Forms.RadioButton rdoCommunicationAbnormal;
        internal System.Windows.Forms.Button btnTrigger;
        private System.Windows.Forms.Label lblCountCaption;
        internal System.Windows.Forms.Label lblCount;
        internal System.Windows.Forms.Label lblSoftStatus;
        internal System.Windows.Forms.Label lblTransportOK;
        internal System.Windows.Forms.Label lblPlateResult;
    }
}
