namespace SELBERO.DTM.UI.Display
{
	partial class ctrlDisplayConfiguration
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblCSerialPort = new SELBERO.BaseUI.GenericControl.BaseLabel();
			this.lblHeadlineSerialPort = new SELBERO.BaseUI.GenericControl.BaseLabel();
			this.cmbSerialPort = new SELBERO.BaseUI.GenericControl.BaseComboBoxEnhanced();
			this.lblHeadlinePhysicalLayer = new SELBERO.BaseUI.GenericControl.BaseLabel();
			this.lblCLoad = new SELBERO.BaseUI.GenericControl.BaseLabel();
			this.lblLoad = new SELBERO.BaseUI.GenericControl.BaseLabel();
			this.lblLogic = new SELBERO.BaseUI.GenericControl.BaseLabel();
			this.lblCLogic = new SELBERO.BaseUI.GenericControl.BaseLabel();
			this.lblConnect = new SELBERO.BaseUI.GenericControl.BaseLabel();
			this.lblCConnect = new SELBERO.BaseUI.GenericControl.BaseLabel();
			this.lblPhsicInfo = new SELBERO.BaseUI.GenericControl.BaseLabel();
			this.btRefreshPorts = new SELBERO.BaseUI.GenericControl.BaseButton();
			this.SuspendLayout();
			// 
			// panelTop
			// 
			this.panelTop.Size = new System.Drawing.Size(588, 36);
			// 
			// lblCSerialPort
			// 
			this.lblCSerialPort.Location = new System.Drawing.Point(28, 44);
			this.lblCSerialPort.Name = "lblCSerialPort";
			this.lblCSerialPort.Size = new System.Drawing.Size(136, 20);
			this.lblCSerialPort.TabIndex = 10;
			this.lblCSerialPort.Text = "#Port#";
			this.lblCSerialPort.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblCSerialPort.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.onlyIfValueChanged;
			// 
			// lblHeadlineSerialPort
			// 
			this.lblHeadlineSerialPort.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblHeadlineSerialPort.Location = new System.Drawing.Point(12, 12);
			this.lblHeadlineSerialPort.Name = "lblHeadlineSerialPort";
			this.lblHeadlineSerialPort.Size = new System.Drawing.Size(252, 24);
			this.lblHeadlineSerialPort.TabIndex = 10;
			this.lblHeadlineSerialPort.Text = "#Serial Port#";
			this.lblHeadlineSerialPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblHeadlineSerialPort.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.onlyIfValueChanged;
			// 
			// cmbSerialPort
			// 
			this.cmbSerialPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSerialPort.ItemVariable = "";
			this.cmbSerialPort.Location = new System.Drawing.Point(172, 44);
			this.cmbSerialPort.Name = "cmbSerialPort";
			this.cmbSerialPort.ReadOnlyBackColor = System.Drawing.Color.Empty;
			this.cmbSerialPort.Scope = "GLOBAL";
			this.cmbSerialPort.ShowEnumItems = SELBERO.BaseUI.GenericControl.enumSDKShowEnumItems.OnlyEnumValuesContText;
			this.cmbSerialPort.Size = new System.Drawing.Size(322, 21);
			this.cmbSerialPort.TabIndex = 27;
			// 
			// lblHeadlinePhysicalLayer
			// 
			this.lblHeadlinePhysicalLayer.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblHeadlinePhysicalLayer.Location = new System.Drawing.Point(12, 104);
			this.lblHeadlinePhysicalLayer.Name = "lblHeadlinePhysicalLayer";
			this.lblHeadlinePhysicalLayer.Size = new System.Drawing.Size(252, 24);
			this.lblHeadlinePhysicalLayer.TabIndex = 32;
			this.lblHeadlinePhysicalLayer.Text = "#Physical Layer#";
			this.lblHeadlinePhysicalLayer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblHeadlinePhysicalLayer.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.onlyIfValueChanged;
			// 
			// lblCLoad
			// 
			this.lblCLoad.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblCLoad.Location = new System.Drawing.Point(28, 136);
			this.lblCLoad.Name = "lblCLoad";
			this.lblCLoad.Size = new System.Drawing.Size(136, 20);
			this.lblCLoad.TabIndex = 33;
			this.lblCLoad.Text = "#Load#";
			this.lblCLoad.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblCLoad.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.onlyIfValueChanged;
			// 
			// lblLoad
			// 
			this.lblLoad.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lblLoad.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblLoad.Location = new System.Drawing.Point(174, 136);
			this.lblLoad.Name = "lblLoad";
			this.lblLoad.Size = new System.Drawing.Size(176, 20);
			this.lblLoad.TabIndex = 34;
			this.lblLoad.Text = "#Load#";
			this.lblLoad.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lblLoad.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.onlyIfValueChanged;
			// 
			// lblLogic
			// 
			this.lblLogic.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lblLogic.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblLogic.Location = new System.Drawing.Point(174, 160);
			this.lblLogic.Name = "lblLogic";
			this.lblLogic.Size = new System.Drawing.Size(176, 20);
			this.lblLogic.TabIndex = 36;
			this.lblLogic.Text = "#Logic#";
			this.lblLogic.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lblLogic.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.onlyIfValueChanged;
			// 
			// lblCLogic
			// 
			this.lblCLogic.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblCLogic.Location = new System.Drawing.Point(28, 160);
			this.lblCLogic.Name = "lblCLogic";
			this.lblCLogic.Size = new System.Drawing.Size(136, 20);
			this.lblCLogic.TabIndex = 35;
			this.lblCLogic.Text = "#Logic#";
			this.lblCLogic.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblCLogic.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.onlyIfValueChanged;
			// 
			// lblConnect
			// 
			this.lblConnect.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lblConnect.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblConnect.Location = new System.Drawing.Point(174, 184);
			this.lblConnect.Name = "lblConnect";
			this.lblConnect.Size = new System.Drawing.Size(176, 20);
			this.lblConnect.TabIndex = 38;
			this.lblConnect.Text = "#Connect#";
			this.lblConnect.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lblConnect.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.onlyIfValueChanged;
			// 
			// lblCConnect
			// 
			this.lblCConnect.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblCConnect.Location = new System.Drawing.Point(28, 184);
			this.lblCConnect.Name = "lblCConnect";
			this.lblCConnect.Size = new System.Drawing.Size(136, 20);
			this.lblCConnect.TabIndex = 37;
			this.lblCConnect.Text = "#Connect#";
			this.lblCConnect.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblCConnect.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.onlyIfValueChanged;
			// 
			// lblPhsicInfo
			// 
			this.lblPhsicInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblPhsicInfo.Location = new System.Drawing.Point(360, 104);
			this.lblPhsicInfo.Name = "lblPhsicInfo";
			this.lblPhsicInfo.Size = new System.Drawing.Size(228, 132);
			this.lblPhsicInfo.TabIndex = 39;
			this.lblPhsicInfo.Text = "#Physic Info#";
			this.lblPhsicInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblPhsicInfo.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.onlyIfValueChanged;
			// 
			// btRefreshPorts
			// 
			this.btRefreshPorts.Location = new System.Drawing.Point(288, 71);
			this.btRefreshPorts.Name = "btRefreshPorts";
			this.btRefreshPorts.ReadOnlyColor = System.Drawing.Color.Empty;
			this.btRefreshPorts.Size = new System.Drawing.Size(206, 22);
			this.btRefreshPorts.TabIndex = 86;
			this.btRefreshPorts.Text = "#USBPORTSEINLESEN#";
			this.btRefreshPorts.ValueColor = System.Drawing.SystemColors.Control;
			this.btRefreshPorts.VariableName = "ButtonApply";
			// 
			// ctrlDisplayConfiguration
			// 
			this.AutoScroll = true;
			this.Controls.Add(this.btRefreshPorts);
			this.Controls.Add(this.lblPhsicInfo);
			this.Controls.Add(this.lblConnect);
			this.Controls.Add(this.lblCConnect);
			this.Controls.Add(this.lblLogic);
			this.Controls.Add(this.lblCLogic);
			this.Controls.Add(this.lblLoad);
			this.Controls.Add(this.lblCLoad);
			this.Controls.Add(this.lblHeadlinePhysicalLayer);
			this.Controls.Add(this.cmbSerialPort);
			this.Controls.Add(this.lblCSerialPort);
			this.Controls.Add(this.lblHeadlineSerialPort);
			this.Name = "ctrlDisplayConfiguration";
			this.Size = new System.Drawing.Size(588, 268);
			this.Controls.SetChildIndex(this.lblHeadlineSerialPort, 0);
			this.Controls.SetChildIndex(this.lblCSerialPort, 0);
			this.Controls.SetChildIndex(this.cmbSerialPort, 0);
			this.Controls.SetChildIndex(this.lblHeadlinePhysicalLayer, 0);
			this.Controls.SetChildIndex(this.lblCLoad, 0);
			this.Controls.SetChildIndex(this.lblLoad, 0);
			this.Controls.SetChildIndex(this.lblCLogic, 0);
			this.Controls.SetChildIndex(this.lblLogic, 0);
			this.Controls.SetChildIndex(this.lblCConnect, 0);
			this.Controls.SetChildIndex(this.lblConnect, 0);
			this.Controls.SetChildIndex(this.lblPhsicInfo, 0);
			this.Controls.SetChildIndex(this.panelTop, 0);
			this.Controls.SetChildIndex(this.btRefreshPorts, 0);
			this.ResumeLayout(false);

		}
		#endregion

		private SELBERO.BaseUI.GenericControl.BaseLabel lblCSerialPort;
		private SELBERO.BaseUI.GenericControl.BaseLabel lblHeadlineSerialPort;
		private SELBERO.BaseUI.GenericControl.BaseComboBoxEnhanced cmbSerialPort;
		private SELBERO.BaseUI.GenericControl.BaseLabel lblHeadlinePhysicalLayer;
		private SELBERO.BaseUI.GenericControl.BaseLabel lblCLoad;
		private SELBERO.BaseUI.GenericControl.BaseLabel lblLoad;
		private SELBERO.BaseUI.GenericControl.BaseLabel lblLogic;
		private SELBERO.BaseUI.GenericControl.BaseLabel lblCLogic;
		private SELBERO.BaseUI.GenericControl.BaseLabel lblConnect;
		private SELBERO.BaseUI.GenericControl.BaseLabel lblCConnect;
		private SELBERO.BaseUI.GenericControl.BaseLabel lblPhsicInfo;
		private SELBERO.BaseUI.GenericControl.BaseButton btRefreshPorts;
	}
}
