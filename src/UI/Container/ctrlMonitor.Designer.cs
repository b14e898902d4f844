using System;
using System.Windows.Forms;
using System.Drawing;
using SELBERO.DTM.UCPROG1;

namespace SELBERO.DTM.UI.Container
{
	/// <summary>
	/// Summary description for ctrlMonitor.
	/// </summary>
	[System.Runtime.InteropServices.ProgId(DtmConsts.CGUI_PROGID_MONITOR),
	System.Runtime.InteropServices.Guid(DtmConsts.CGUI_CLASSID_MONITOR),
	System.Runtime.InteropServices.ComVisible(true)]
    public class ctrlMonitor : SELBERO.BaseUI.Container.FDTBaseContainerControl
    {
        #region Component Designer generated code
		private System.Windows.Forms.Panel panelBottom;
		private SELBERO.BaseUI.GenericControl.BaseLogListBox lstLog;
		private SELBERO.BaseUI.GenericControl.BaseButton btMonitorClear;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        [System.Runtime.InteropServices.ComRegisterFunction]
        private static void ComRegister(System.Type t)
        {
            SELBERO.BaseUI.Container.FDTGuiContainerControl.ComRegisterGui(t);
        }

        [System.Runtime.InteropServices.ComUnregisterFunction]
        private static void ComUnregister(System.Type t)
        {
            SELBERO.BaseUI.Container.FDTGuiContainerControl.ComUnregisterGui(t);
        }

        public ctrlMonitor()
        {
            InitializeComponent();

            //initialize
            SetWriteMenu(VAR.MenuMonitor.ToString());
            //set control background color
            this.BackColor = DtmConsts.CCOLOR_DEFBACKCOLOR;

            btMonitorClear.VariableName = VAR.ButtonClear.ToString();
            this.lstLog.VariableName = VAR.VarLog.ToString();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if(disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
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
            this.panelBottom = new System.Windows.Forms.Panel();
            this.btMonitorClear = new SELBERO.BaseUI.GenericControl.BaseButton();
            this.lstLog = new SELBERO.BaseUI.GenericControl.BaseLogListBox();
            this.panelBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.btMonitorClear);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(0, 282);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(522, 40);
            this.panelBottom.TabIndex = 0;
            // 
            // btMonitorClear
            // 
            this.btMonitorClear.AccessType = SDKTYPELIBLib.enumSDKAccessType.enumSDKAccessTypeReadWrite;
            this.btMonitorClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btMonitorClear.LabelUsage = SELBERO.BaseUI.enumSDKLabelUsage.enumSDKLabelUsageLocalText;
            this.btMonitorClear.Location = new System.Drawing.Point(426, 12);
            this.btMonitorClear.Name = "btMonitorClear";
            this.btMonitorClear.Size = new System.Drawing.Size(92, 20);
            this.btMonitorClear.TabIndex = 2;
            this.btMonitorClear.Text = "#Clear#";
            this.btMonitorClear.UseValidity = true;
            this.btMonitorClear.UseValueColor = false;
            this.btMonitorClear.ValueColor = System.Drawing.Color.Empty;
            this.btMonitorClear.VariableName = "";
            this.btMonitorClear.Click += new System.EventHandler(this.btMonitorClear_Click);
            // 
            // lstLog
            // 
            this.lstLog.AccessType = SDKTYPELIBLib.enumSDKAccessType.enumSDKAccessTypeReadWrite;
            this.lstLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstLog.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lstLog.IntegralHeight = false;
            this.lstLog.ItemHeight = 14;
            this.lstLog.LabelUsage = SELBERO.BaseUI.enumSDKLabelUsage.enumSDKLabelUsageLocalText;
            this.lstLog.Location = new System.Drawing.Point(0, 0);
            this.lstLog.Name = "lstLog";
            this.lstLog.Size = new System.Drawing.Size(522, 282);
            this.lstLog.TabIndex = 1;
            this.lstLog.UseValidity = true;
            this.lstLog.VariableName = "";
            // 
            // ctrlMonitor
            // 
            this.Controls.Add(this.lstLog);
            this.Controls.Add(this.panelBottom);
            this.Name = "ctrlMonitor";
            this.Size = new System.Drawing.Size(522, 322);
            this.Controls.SetChildIndex(this.panelBottom, 0);
            this.Controls.SetChildIndex(this.lstLog, 0);
            this.panelBottom.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
		#endregion

        private void btMonitorClear_Click(object sender, EventArgs e)
        {
            this.lstLog.Items.Clear();
        }
    }
}
