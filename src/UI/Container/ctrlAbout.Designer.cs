using System;
using System.Drawing;
using System.Windows.Forms;
using SELBERO.DTM.UCPROG1;

namespace SELBERO.DTM.UI.Container
{
    /// <summary>
    /// Summary description for ctrlAbout.
    /// </summary>
    [System.Runtime.InteropServices.ProgId(DtmConsts.CGUI_PROGID_ABOUT),
    System.Runtime.InteropServices.Guid(DtmConsts.CGUI_CLASSID_ABOUT),
    System.Runtime.InteropServices.ComVisible(true)]
    public class ctrlAbout : PF.BaseUi.UI.Container.ctrlBaseContainerWithTree
    {
        /// <summary>
        /// the about display
        /// </summary>
        private PF.BaseUi.UI.Display.ctrlDisplayAbout ctrlDisplayAbout;

        #region Component Designer generated code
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


        public ctrlAbout() : base("")
        {
            InitializeComponent();

            //initialize
            SetWriteMenu(VAR.MenuAbout.ToString());
            //set header and button info
            SetHeaderVariables(VAR.VarDtmDeviceName.ToString(), VAR.LabelDeviceDescription.ToString(), VAR.VarDtmPicturePath.ToString());
            SetButttonVariables(VAR.ButtonClose.ToString(), "", "", "");

            //set control background color
            this.BackColor = DtmConsts.CCOLOR_DEFBACKCOLOR;

            //display part
            ctrlDisplayAbout.SetDisplayName(VAR.MenuAbout.ToString());
            ctrlDisplayAbout.VariableLabelDevice = VAR.VarDTMName.ToString();
            ctrlDisplayAbout.VariableDevice = VAR.VarDTMName.ToString();
            ctrlDisplayAbout.VariableVersion = VAR.VarDTMVersion.ToString();
            ctrlDisplayAbout.VariableBuildDate = VAR.VarDTMDate.ToString();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        // NOTE: The following procedure is required by the Component Designer
        // It can be modified using the Component Designer.  
        // Do not modify it using the code editor.
        private void InitializeComponent()
        {
            this.ctrlDisplayAbout = new PF.BaseUi.UI.Display.ctrlDisplayAbout();
            this.SuspendLayout();
            //
            // ctrlDisplayAbout
            //
            this.ctrlDisplayAbout.ClipRectangle = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.ctrlDisplayAbout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctrlDisplayAbout.Location = new System.Drawing.Point(0, 0);
            this.ctrlDisplayAbout.Name = "ctrlDisplayAbout";
            this.ctrlDisplayAbout.Size = new System.Drawing.Size(456, 352);
            this.ctrlDisplayAbout.TabIndex = 3;
            this.ctrlDisplayAbout.TabStop = false;
            this.ctrlDisplayAbout.VariableBuildDate = "";
            this.ctrlDisplayAbout.VariableDevice = "";
            this.ctrlDisplayAbout.VariableVersion = "";
            //
            // ctrlAbout
            //
            this.Controls.Add(this.ctrlDisplayAbout);
            this.Name = "ctrlAbout";
            this.Size = new System.Drawing.Size(456, 372);
            this.Controls.SetChildIndex(this.ctrlDisplayAbout, 0);
            this.ResumeLayout(false);

        }
        #endregion

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            ctrlDisplayAbout.Visible = true;
        }
    }
}
