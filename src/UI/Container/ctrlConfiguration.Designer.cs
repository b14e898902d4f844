using System;
using System.Windows.Forms;
using System.Drawing;
using SELBERO.DTM.UCPROG1;

namespace SELBERO.DTM.UI.Container
{
    /// <summary>
    /// Summary description for ctrlConfiguration.
    /// </summary>
    [System.Runtime.InteropServices.ProgId(DtmConsts.CGUI_PROGID_CONFIGURATION),
    System.Runtime.InteropServices.Guid(DtmConsts.CGUI_CLASSID_CONFIGURATION),
    System.Runtime.InteropServices.ComVisible(true)]
    public class ctrlConfiguration : PF.BaseUi.UI.Container.ctrlBaseContainerWithTree
    {
        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private PF.BaseUi.UI.Display.ctrlDisplayAbout ctrlDisplayAbout;
        private SELBERO.DTM.UI.Display.ctrlDisplayDeviceInfo ctrlDisplayDeviceInfo;
        private SELBERO.DTM.UI.Display.ctrlDisplayConfiguration ctrlDisplayConfiguration;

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


        public ctrlConfiguration() : base("")
        {
            InitializeComponent();

            SetWriteMenu(VAR.MenuConfiguration.ToString());
            //set control background color
            this.BackColor = DtmConsts.CCOLOR_DEFBACKCOLOR;
            DefaultWriteValueMode = BaseUI.enumWriteValueMode.WriteAllToDeviceAndToBaseData;

            AddTreeItem(VAR.MenuOverview.ToString(), 0);
            AddTreeItem(VAR.MenuConfiguration.ToString(), 0);
            AddTreeItem(VAR.MenuAbout.ToString(), 0);

            //set header and button info
            SetHeaderVariables(VAR.VarDtmDeviceName.ToString(), VAR.LabelDeviceDescription.ToString(), VAR.VarDtmPicturePath.ToString());
            SetButttonVariables(VAR.ButtonClose.ToString(), VAR.ButtonApply.ToString(), VAR.ButtonDiscard.ToString(), VAR.ButtonDefault.ToString());

            //display part
            ctrlDisplayAbout.SetDisplayName(VAR.MenuAbout.ToString());
            ctrlDisplayAbout.VariableLabelDevice = VAR.VarDTMName.ToString();
            ctrlDisplayAbout.VariableDevice = VAR.VarDTMName.ToString();
            ctrlDisplayAbout.VariableVersion = VAR.VarDTMVersion.ToString();
            ctrlDisplayAbout.VariableBuildDate = VAR.VarDTMDate.ToString();

            ctrlDisplayDeviceInfo.OnChanged += new SELBERO.BaseUI.DelegateOnChanged(OnDisplayChanged);
            ctrlDisplayConfiguration.OnChanged += new SELBERO.BaseUI.DelegateOnChanged(OnDisplayChanged);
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

        #region component designer generated code
        // NOTE: The following procedure is required by the Component Designer
        // It can be modified using the Component Designer.  
        // Do not modify it using the code editor.
        private void InitializeComponent()
        {
            this.ctrlDisplayAbout = new SELBERO.PF.BaseUi.UI.Display.ctrlDisplayAbout();
            this.ctrlDisplayDeviceInfo = new SELBERO.DTM.UI.Display.ctrlDisplayDeviceInfo();
            this.ctrlDisplayConfiguration = new SELBERO.DTM.UI.Display.ctrlDisplayConfiguration();
            this.pnlMain.SuspendLayout();
            this.SuspendLayout();
            //
            // pnlMain
            //
            this.pnlMain.Controls.Add(this.ctrlDisplayConfiguration);
            this.pnlMain.Controls.Add(this.ctrlDisplayDeviceInfo);
            this.pnlMain.Controls.Add(this.ctrlDisplayAbout);
            this.pnlMain.Size = new System.Drawing.Size(469, 292);
            //
            // ctrlDisplayAbout
            //
            this.ctrlDisplayAbout.ClipRectangle = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.ctrlDisplayAbout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctrlDisplayAbout.Location = new System.Drawing.Point(0, 0);
            this.ctrlDisplayAbout.Name = "ctrlDisplayAbout";
            this.ctrlDisplayAbout.ShowLogo = false;
            this.ctrlDisplayAbout.Size = new System.Drawing.Size(469, 292);
            this.ctrlDisplayAbout.TabIndex = 0;
            //
            // ctrlDisplayDeviceInfo
            //
            this.ctrlDisplayDeviceInfo.AutoScroll = true;
            this.ctrlDisplayDeviceInfo.ClipRectangle = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.ctrlDisplayDeviceInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctrlDisplayDeviceInfo.Location = new System.Drawing.Point(0, 0);
            this.ctrlDisplayDeviceInfo.Name = "ctrlDisplayDeviceInfo";
            this.ctrlDisplayDeviceInfo.ShowLogo = false;
            this.ctrlDisplayDeviceInfo.Size = new System.Drawing.Size(469, 292);
            this.ctrlDisplayDeviceInfo.TabIndex = 1;
            //
            // ctrlDisplayConfiguration
            //
            this.ctrlDisplayConfiguration.AutoScroll = true;
            this.ctrlDisplayConfiguration.ClipRectangle = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.ctrlDisplayConfiguration.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctrlDisplayConfiguration.Location = new System.Drawing.Point(0, 0);
            this.ctrlDisplayConfiguration.Name = "ctrlDisplayConfiguration";
            this.ctrlDisplayConfiguration.ShowLogo = false;
            this.ctrlDisplayConfiguration.Size = new System.Drawing.Size(469, 292);
            this.ctrlDisplayConfiguration.TabIndex = 2;
            //
            // ctrlConfiguration
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "ctrlConfiguration";
            this.Size = new System.Drawing.Size(673, 448);
            this.pnlMain.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}
