/*
 * Shows a modal-style waiting dialog while the program waits for a communication answer, with a
 * header, localized texts and a seconds countdown. The constructor fills the header and looks up
 * every caption with the form's name as the first key. A one-second timer counts the remaining
 * time down in the retries label. The cancel button sets a flag that callers read through Cancel,
 * and OnCancelClick lets outside code hook the same button click.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using CWGenericBase;
using SELBERO.DTM.General;
using SELBERO.DTM.UCPROG1;

namespace SELBERO.DTM.UCPROG1
{
	/// <summary>
	/// Summary description for frmCommunicationActive.
	/// </summary>
	[ComVisible(false)]
	internal class frmCommunicationActive : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblComment;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Label lblRetries;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Set only by the cancel button and never reset, so Cancel stays true after the first
		/// click.
		/// </summary>
		private bool m_Cancel=false;
		private System.Windows.Forms.Timer timTimer;
        private SELBERO.PF.BaseUi.UI.Controls.ctrlHeaderControl ctrlHeader;
		/// <summary>
		/// Remaining wait in milliseconds, lowered by 1000 on each timer tick.
		/// </summary>
		private int m_Timeout;

        /// <summary>
        /// Handlers are attached straight to the button's Click, so they run next to btCancel_Click
        /// rather than through this form.
        /// </summary>
        public event System.EventHandler OnCancelClick
        {
            add { btCancel.Click+=value; }
            remove { btCancel.Click-=value; }	
        }

        public frmCommunicationActive(CWGenericBase.PacResource resource,string dtmname,string devicepicfilename, int timeout)
        {
            this.InitializeComponent();

	        this.BackColor = DtmConsts.CCOLOR_DEFBACKCOLOR;
			m_Timeout = timeout;

			ctrlHeader.SetDeviceLogo(devicepicfilename);
			ctrlHeader.SetDeviceName(dtmname);
			ctrlHeader.SetDeviceDescription(SELBERO.DTM.General.ToolFunctions.GetLabel(resource, VAR.LabelDeviceDescription.ToString()));

            // The form name is the lookup key for the title, button and comment texts, so renaming
            // the form changes which labels are found.
            string id = this.Name;
            this.lblRetries.Text = "";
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
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCommunicationActive));
		this.lblComment = new System.Windows.Forms.Label();
		this.btCancel = new System.Windows.Forms.Button();
		this.lblRetries = new System.Windows.Forms.Label();
		this.timTimer = new System.Windows.Forms.Timer(this.components);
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
		this.lblComment.Text = "The dtm is waiting for a communication answer. For aborting communication press the Cancel button.";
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
		// timTimer
		// 
		this.timTimer.Enabled = true;
		this.timTimer.Interval = 1000;
		this.timTimer.Tick += new System.EventHandler(this.timTimer_Tick);
		// 
		// ctrlHeader
		// 
		this.ctrlHeader.Dock = System.Windows.Forms.DockStyle.Top;
		this.ctrlHeader.Location = new System.Drawing.Point(0, 0);
		this.ctrlHeader.Name = "ctrlHeader";
		this.ctrlHeader.ShowBorder = false;
		this.ctrlHeader.Size = new System.Drawing.Size(678, 90);
		this.ctrlHeader.TabIndex = 9;
		this.ctrlHeader.VariableDeviceDescription = "";
		this.ctrlHeader.VariableDeviceLogo = "";
		this.ctrlHeader.VariableDeviceName = "";
		this.ctrlHeader.VariableSubManufacturerLogo = "";
		// 
		// frmCommunicationActive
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
		this.Name = "frmCommunicationActive";
		this.ShowInTaskbar = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		this.Text = "#CommunicationActive#";
		this.TopMost = true;
		this.ResumeLayout(false);
		
		}
		#endregion

		public bool Cancel
		{
			get { return m_Cancel; }
		}


		private void btCancel_Click(object sender, System.EventArgs e)
		{
			m_Cancel = true;
		}

		private void timTimer_Tick(object sender, System.EventArgs e)
		{
			// The timer can still tick while the form is being torn down, so the labels are only
			// touched on a live form.
			if (!this.Disposing && !this.IsDisposed)
			{
				if (m_Timeout > 0)
				{
					// Integer division rounds down: 2500 shows "2 sec", then 1500 shows "1 sec",
					// 500 shows "0 sec", and at -500 the label keeps its last text.
					lblRetries.Text = (m_Timeout/1000).ToString() + " sec";
					lblRetries.Refresh();
					m_Timeout -= 1000;
				}
			}
		}
	}
}
