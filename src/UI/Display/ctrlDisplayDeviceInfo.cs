/*
 * Shows one page of device information: a section of read-only boxes for manufacturer, device
 * type, function and part number, and a second section with an editable tag box. Each caption
 * label and box is bound to a device variable through its VariableName. The constructor sets these
 * names only after InitializeComponent has created the controls. Edits in the tag box go to the
 * inherited OnVarChanged handler.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using SELBERO.BaseUI;
using SELBERO.BaseUI.GenericControl;
using SELBERO.PF.BaseUi.UI.Display;
using SELBERO.DTM.UCPROG1;

namespace SELBERO.DTM.UI.Display
{
    /// <summary>
    /// Summary description for ctrlDisplayDeviceInfo.
    /// </summary>
    [ComVisible(false)]
    public class ctrlDisplayDeviceInfo : ctrlBaseDisplayControl
    {
        private System.ComponentModel.Container components = null;
        private SELBERO.BaseUI.GenericControl.BaseLabel lblCVendor;
        private SELBERO.BaseUI.GenericControl.BaseTextBox txtVendor;
        private SELBERO.BaseUI.GenericControl.BaseTextBox txtDeviceType;
        private SELBERO.BaseUI.GenericControl.BaseLabel lblCDeviceType;
        private SELBERO.BaseUI.GenericControl.BaseTextBox txtDeviceFunctions;
        private SELBERO.BaseUI.GenericControl.BaseLabel lblCDeviceFunctions;
        private SELBERO.BaseUI.GenericControl.BaseTextBox txtOrderNumber;
        private SELBERO.BaseUI.GenericControl.BaseLabel lblCOrderNumber;
        /// <summary>
        /// Used only as a 4-pixel-high divider line between the two sections; its Top, Left and
        /// Right anchors stretch it with the control's width.
        /// </summary>
        private System.Windows.Forms.GroupBox groupBox1;
        /// <summary>
        /// Like lblMenuSensorInformation, this section heading is bound to a label variable rather
        /// than a device value and has no text box of its own.
        /// </summary>
        private SELBERO.BaseUI.GenericControl.BaseLabel lblMenuUserSpecificInfo;
        /// <summary>
        /// Unlike the 32-character read-only boxes, the tag box accepts input and is limited to 24
        /// characters.
        /// </summary>
        private SELBERO.BaseUI.GenericControl.BaseTextBox txtTag;
        private SELBERO.BaseUI.GenericControl.BaseLabel lblCTag;
        private SELBERO.BaseUI.GenericControl.BaseLabel lblMenuSensorInformation;

        /// <summary>
        /// The page registers under the MenuOverview variable name; the second argument is passed
        /// to the base control as false.
        /// </summary>
        public ctrlDisplayDeviceInfo() : base(VAR.MenuOverview.ToString(), false)
        {
            // InitializeComponent must run first, because the label and box fields below are
            // created there.
            InitializeComponent();

            // set variables
            this.lblMenuSensorInformation.VariableName = VAR.LabelSensorInfo.ToString();
            // Each caption label and its text box get the same VariableName, so they stay paired;
            // rename both together.
            this.lblCVendor.VariableName = VAR.VarDeviceManufacturer.ToString();
            this.txtVendor.VariableName = VAR.VarDeviceManufacturer.ToString();

            this.lblCDeviceType.VariableName = VAR.VarDeviceType.ToString();
            this.txtDeviceType.VariableName = VAR.VarDeviceType.ToString();

            this.lblCDeviceFunctions.VariableName = VAR.VarDeviceFunction.ToString();
            this.txtDeviceFunctions.VariableName = VAR.VarDeviceFunction.ToString();

            this.lblCOrderNumber.VariableName = VAR.VarDevicePartNumber.ToString();
            this.txtOrderNumber.VariableName = VAR.VarDevicePartNumber.ToString();

            this.lblMenuUserSpecificInfo.VariableName = VAR.LabelUserSpecificInfo.ToString();
            this.lblCTag.VariableName = VAR.VarTag.ToString();
            this.txtTag.VariableName = VAR.VarTag.ToString();
            // Only the tag box is editable (the other boxes are ReadOnly), so only it reports
            // changes through OnVarChanged.
            this.txtTag.OnChanged += new DelegateOnChanged(this.OnVarChanged);
        }

        protected override void Dispose(bool disposing)
        {
            // components is never assigned in this control, so the null check keeps Dispose from
            // throwing.
            if(disposing)
                if(components != null)
                    components.Dispose();

            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Sets the size of panelTop, which the base control supplies, so it relies on the base
        /// constructor having already created it. The SetChildIndex calls each move a control to
        /// index 0, so the last one called, panelTop, ends up frontmost.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblMenuSensorInformation = new SELBERO.BaseUI.GenericControl.BaseLabel();
            this.lblCVendor = new SELBERO.BaseUI.GenericControl.BaseLabel();
            this.txtVendor = new SELBERO.BaseUI.GenericControl.BaseTextBox();
            this.txtDeviceType = new SELBERO.BaseUI.GenericControl.BaseTextBox();
            this.lblCDeviceType = new SELBERO.BaseUI.GenericControl.BaseLabel();
            this.txtDeviceFunctions = new SELBERO.BaseUI.GenericControl.BaseTextBox();
            this.lblCDeviceFunctions = new SELBERO.BaseUI.GenericControl.BaseLabel();
            this.txtOrderNumber = new SELBERO.BaseUI.GenericControl.BaseTextBox();
            this.lblCOrderNumber = new SELBERO.BaseUI.GenericControl.BaseLabel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lblMenuUserSpecificInfo = new SELBERO.BaseUI.GenericControl.BaseLabel();
            this.txtTag = new SELBERO.BaseUI.GenericControl.BaseTextBox();
            this.lblCTag = new SELBERO.BaseUI.GenericControl.BaseLabel();
            this.panelTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelTop
            // 
            this.panelTop.Size = new System.Drawing.Size(517, 36);
            // 
            // lblMenuSensorInformation
            // 
            this.lblMenuSensorInformation.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblMenuSensorInformation.Location = new System.Drawing.Point(8, 8);
            this.lblMenuSensorInformation.Name = "lblMenuSensorInformation";
            this.lblMenuSensorInformation.Size = new System.Drawing.Size(508, 23);
            this.lblMenuSensorInformation.TabIndex = 6;
            this.lblMenuSensorInformation.Text = "#MenuSensorInformation#";
            this.lblMenuSensorInformation.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.Standard;
            // 
            // lblCVendor
            // 
            this.lblCVendor.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblCVendor.Location = new System.Drawing.Point(36, 44);
            this.lblCVendor.Name = "lblCVendor";
            this.lblCVendor.Size = new System.Drawing.Size(136, 20);
            this.lblCVendor.TabIndex = 1;
            this.lblCVendor.Text = "#Vendor#";
            this.lblCVendor.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblCVendor.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.Standard;
            // 
            // txtVendor
            // 
            this.txtVendor.Location = new System.Drawing.Point(176, 44);
            this.txtVendor.MaxLength = 32;
            this.txtVendor.Name = "txtVendor";
            this.txtVendor.ReadOnly = true;
            this.txtVendor.Size = new System.Drawing.Size(176, 20);
            this.txtVendor.TabIndex = 5;
            this.txtVendor.TabStop = false;
            // 
            // txtDeviceType
            // 
            this.txtDeviceType.Location = new System.Drawing.Point(176, 68);
            this.txtDeviceType.MaxLength = 32;
            this.txtDeviceType.Name = "txtDeviceType";
            this.txtDeviceType.ReadOnly = true;
            this.txtDeviceType.Size = new System.Drawing.Size(176, 20);
            this.txtDeviceType.TabIndex = 9;
            this.txtDeviceType.TabStop = false;
            // 
            // lblCDeviceType
            // 
            this.lblCDeviceType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblCDeviceType.Location = new System.Drawing.Point(36, 68);
            this.lblCDeviceType.Name = "lblCDeviceType";
            this.lblCDeviceType.Size = new System.Drawing.Size(136, 20);
            this.lblCDeviceType.TabIndex = 8;
            this.lblCDeviceType.Text = "#DeviceType#";
            this.lblCDeviceType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblCDeviceType.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.Standard;
            // 
            // txtDeviceFunctions
            // 
            this.txtDeviceFunctions.Location = new System.Drawing.Point(176, 92);
            this.txtDeviceFunctions.MaxLength = 32;
            this.txtDeviceFunctions.Name = "txtDeviceFunctions";
            this.txtDeviceFunctions.ReadOnly = true;
            this.txtDeviceFunctions.Size = new System.Drawing.Size(176, 20);
            this.txtDeviceFunctions.TabIndex = 11;
            this.txtDeviceFunctions.TabStop = false;
            // 
            // lblCDeviceFunctions
            // 
            this.lblCDeviceFunctions.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblCDeviceFunctions.Location = new System.Drawing.Point(36, 92);
            this.lblCDeviceFunctions.Name = "lblCDeviceFunctions";
            this.lblCDeviceFunctions.Size = new System.Drawing.Size(136, 20);
            this.lblCDeviceFunctions.TabIndex = 10;
            this.lblCDeviceFunctions.Text = "#DeviceFunctions#";
            this.lblCDeviceFunctions.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblCDeviceFunctions.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.Standard;
            // 
            // txtOrderNumber
            // 
            this.txtOrderNumber.Location = new System.Drawing.Point(176, 116);
            this.txtOrderNumber.MaxLength = 32;
            this.txtOrderNumber.Name = "txtOrderNumber";
            this.txtOrderNumber.ReadOnly = true;
            this.txtOrderNumber.Size = new System.Drawing.Size(176, 20);
            this.txtOrderNumber.TabIndex = 13;
            this.txtOrderNumber.TabStop = false;
            // 
            // lblCOrderNumber
            // 
            this.lblCOrderNumber.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblCOrderNumber.Location = new System.Drawing.Point(36, 116);
            this.lblCOrderNumber.Name = "lblCOrderNumber";
            this.lblCOrderNumber.Size = new System.Drawing.Size(136, 20);
            this.lblCOrderNumber.TabIndex = 12;
            this.lblCOrderNumber.Text = "#OrderNumber#";
            this.lblCOrderNumber.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblCOrderNumber.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.Standard;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Location = new System.Drawing.Point(8, 144);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(499, 4);
            this.groupBox1.TabIndex = 26;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "groupBox1";
            // 
            // lblMenuUserSpecificInfo
            // 
            this.lblMenuUserSpecificInfo.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblMenuUserSpecificInfo.Location = new System.Drawing.Point(8, 164);
            this.lblMenuUserSpecificInfo.Name = "lblMenuUserSpecificInfo";
            this.lblMenuUserSpecificInfo.Size = new System.Drawing.Size(504, 23);
            this.lblMenuUserSpecificInfo.TabIndex = 27;
            this.lblMenuUserSpecificInfo.Text = "#MenuUserSpecificInfo#";
            this.lblMenuUserSpecificInfo.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.Standard;
            // 
            // txtTag
            // 
            this.txtTag.Location = new System.Drawing.Point(176, 200);
            this.txtTag.MaxLength = 24;
            this.txtTag.Name = "txtTag";
            this.txtTag.ShowToBeWrittenState = false;
            this.txtTag.Size = new System.Drawing.Size(176, 20);
            this.txtTag.TabIndex = 29;
            this.txtTag.TabStop = false;
            // 
            // lblCTag
            // 
            this.lblCTag.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblCTag.Location = new System.Drawing.Point(32, 200);
            this.lblCTag.Name = "lblCTag";
            this.lblCTag.Size = new System.Drawing.Size(136, 20);
            this.lblCTag.TabIndex = 28;
            this.lblCTag.Text = "#Tag#";
            this.lblCTag.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblCTag.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.Standard;
            // 
            // ctrlDisplayDeviceInfo
            // 
            this.AutoScroll = true;
            this.Controls.Add(this.txtTag);
            this.Controls.Add(this.txtOrderNumber);
            this.Controls.Add(this.txtDeviceFunctions);
            this.Controls.Add(this.txtDeviceType);
            this.Controls.Add(this.txtVendor);
            this.Controls.Add(this.lblCTag);
            this.Controls.Add(this.lblMenuUserSpecificInfo);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.lblCOrderNumber);
            this.Controls.Add(this.lblCDeviceFunctions);
            this.Controls.Add(this.lblCDeviceType);
            this.Controls.Add(this.lblCVendor);
            this.Controls.Add(this.lblMenuSensorInformation);
            this.Name = "ctrlDisplayDeviceInfo";
            this.Size = new System.Drawing.Size(517, 240);
            this.Controls.SetChildIndex(this.lblMenuSensorInformation, 0);
            this.Controls.SetChildIndex(this.lblCVendor, 0);
            this.Controls.SetChildIndex(this.lblCDeviceType, 0);
            this.Controls.SetChildIndex(this.lblCDeviceFunctions, 0);
            this.Controls.SetChildIndex(this.lblCOrderNumber, 0);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.Controls.SetChildIndex(this.lblMenuUserSpecificInfo, 0);
            this.Controls.SetChildIndex(this.lblCTag, 0);
            this.Controls.SetChildIndex(this.txtVendor, 0);
            this.Controls.SetChildIndex(this.txtDeviceType, 0);
            this.Controls.SetChildIndex(this.txtDeviceFunctions, 0);
            this.Controls.SetChildIndex(this.txtOrderNumber, 0);
            this.Controls.SetChildIndex(this.txtTag, 0);
            this.Controls.SetChildIndex(this.panelTop, 0);
            this.panelTop.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion
	}
}
