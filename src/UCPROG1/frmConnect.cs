/*
 * Shows a connect dialog that a caller closes from outside, or that closes on a cancel or a
 * timeout. A 200 ms timer drives the form. Each tick raises a counter and writes it into a
 * localized template in the retries label. When the close flag is set, the tick stops the timer
 * and closes the form. StartClose, a cancel that has subscribers, and the tick limit all set that
 * flag, so closing always waits for the next tick.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;
using CWGenericBase;
using SELBERO.DTM.General;
using SELBERO.DTM.UCPROG1;

namespace SELBERO.DTM.UCPROG1
{
	/// <summary>
	/// Summary description for frmConnect.
	/// </summary>
	[ComVisible(false)]
	internal class frmConnect : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblComment;		
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Label lblRetries;
		private System.ComponentModel.IContainer components;
		private bool m_Cancel=false;
		private int m_TickCount;
		/// <summary>
		/// Localized template in which "%s1" is replaced by the tick count; it stays empty when no
		/// label is found.
		/// </summary>
		private string m_RetryString="";
		private System.Windows.Forms.Timer timUpdate;
        private SELBERO.PF.BaseUi.UI.Controls.ctrlHeaderControl ctrlHeader;
		/// <summary>
		/// At the 200 ms interval, 10000 ticks give about 2000 seconds before the form closes
		/// itself.
		/// </summary>
		private const int CMAX_TICKS = 10000;
		/// <summary>
		/// Read only by the timer, so setting it delays the close by up to one interval.
		/// </summary>
		private bool m_CloseFlag;

		public frmConnect(CWGenericBase.PacResource resource,string dtmname,string devicepicfilename)
		{ 
			this.InitializeComponent();

	        this.BackColor = DtmConsts.CCOLOR_DEFBACKCOLOR;

			ctrlHeader.SetDeviceLogo(devicepicfilename);
			ctrlHeader.SetDeviceName(dtmname);
			ctrlHeader.SetDeviceDescription(SELBERO.DTM.General.ToolFunctions.GetLabel(resource, VAR.LabelDeviceDescription.ToString()));

            string id = this.Name;
            this.lblRetries.Text = "";
            this.m_RetryString = SELBERO.DTM.General.ToolFunctions.GetLabel(resource, id, this.lblRetries.Name, "", "", false);
            this.Text = SELBERO.DTM.General.ToolFunctions.GetLabel(resource, id, id, "", dtmname, false);
            this.btCancel.Text = SELBERO.DTM.General.ToolFunctions.GetLabel(resource, id, this.btCancel.Name, this.btCancel.Text, "", false);
            this.lblComment.Text = SELBERO.DTM.General.ToolFunctions.GetLabel(resource, id, this.lblComment.Name, this.lblComment.Text, "", false);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		this.components = new System.ComponentModel.Container();
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmConnect));
		this.lblComment = new System.Windows.Forms.Label();
		this.btCancel = new System.Windows.Forms.Button();
		this.lblRetries = new System.Windows.Forms.Label();
		this.timUpdate = new System.Windows.Forms.Timer(this.components);
		this.ctrlHeader = new SELBERO.PF.BaseUi.UI.Controls.ctrlHeaderControl();
		this.SuspendLayout();
		// 
		// lblComment
		// 
		this.lblComment.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
		this.lblComment.Location = new System.Drawing.Point(8, 96);
		this.lblComment.Name = "lblComment";
		this.lblComment.Size = new System.Drawing.Size(664, 64);
		this.lblComment.TabIndex = 5;
		this.lblComment.Text = resources.GetString("lblComment.Text");
		this.lblComment.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		// 
		// btCancel
		// 
		this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.btCancel.Location = new System.Drawing.Point(592, 172);
		this.btCancel.Name = "btCancel";
		this.btCancel.Size = new System.Drawing.Size(84, 20);
		this.btCancel.TabIndex = 6;
		this.btCancel.Text = "#Cancel#";
		this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
		// 
		// lblRetries
		// 
		this.lblRetries.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
		this.lblRetries.Location = new System.Drawing.Point(12, 172);
		this.lblRetries.Name = "lblRetries";
		this.lblRetries.Size = new System.Drawing.Size(148, 16);
		this.lblRetries.TabIndex = 7;
		this.lblRetries.Text = "#RETRIES#";
		// 
		// timUpdate
		// 
		this.timUpdate.Enabled = true;
		this.timUpdate.Interval = 200;
		this.timUpdate.Tick += new System.EventHandler(this.timUpdate_Tick);
		// 
		// ctrlHeader
		// 
		this.ctrlHeader.Dock = System.Windows.Forms.DockStyle.Top;
		this.ctrlHeader.Location = new System.Drawing.Point(0, 0);
		this.ctrlHeader.Name = "ctrlHeader";
		this.ctrlHeader.Size = new System.Drawing.Size(678, 90);
		this.ctrlHeader.TabIndex = 8;
		this.ctrlHeader.VariableDeviceDescription = "";
		this.ctrlHeader.VariableDeviceLogo = "";
		this.ctrlHeader.VariableDeviceName = "";
		this.ctrlHeader.VariableSubManufacturerLogo = "";
		// 
		// frmConnect
		// 
		this.AcceptButton = this.btCancel;
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		this.CancelButton = this.btCancel;
		this.ClientSize = new System.Drawing.Size(678, 200);
		this.ControlBox = false;
		this.Controls.Add(this.ctrlHeader);
		this.Controls.Add(this.lblRetries);
		this.Controls.Add(this.btCancel);
		this.Controls.Add(this.lblComment);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
		this.Name = "frmConnect";
		this.ShowInTaskbar = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		this.Text = "#Connect#";
		this.TopMost = true;
		this.ResumeLayout(false);
		
		}
		#endregion

		public bool Cancel
		{
			get {return m_Cancel; }
		}

		public void StartClose()
		{
			m_CloseFlag = true;
		}

		public event EventHandler CancelReceived;

		private void btCancel_Click(object sender, System.EventArgs e)
		{
			m_Cancel = true;
			// The close flag is set only when a subscriber exists; without one, only m_Cancel and
			// the button's dialog result take effect.
			if (CancelReceived != null)
			{
				CancelReceived(this,new EventArgs());
				m_CloseFlag = true;
			}
		}

		private delegate void DelegateUpdateRetries();

		private void timUpdate_Tick(object sender, System.EventArgs e)
		{
			m_TickCount++;

			if (m_TickCount >= CMAX_TICKS)
			{
				m_CloseFlag = true;
			}

			if (m_CloseFlag)
			{
				// The timer is stopped first so no later tick acts on a closing form.
				timUpdate.Enabled=false;
				Close();
			}
			else
			{
				// With a template "Attempt %s1" and a tick count of 3 this shows "Attempt 3"; a
				// template without "%s1" is shown unchanged.
				lblRetries.Text = m_RetryString.Replace("%s1",m_TickCount.ToString());
				lblRetries.Refresh();
			}
		}
	}
}
