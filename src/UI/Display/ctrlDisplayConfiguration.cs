/*
 * Sets up the configuration display page by binding each designer-created control to a named
 * variable. The serial-port combo box shows the serial-port variable, lists entries from the
 * available-ports variable and reports edits through OnVarChanged. The refresh button is bound to
 * the port-scan variable, and the physical-layer labels to their caption and description
 * variables. Dispose releases the component container before the base class.
 */
using System.Windows.Forms;

using SELBERO.DTM.USB;
using SELBERO.BaseUI;
using SELBERO.PF.BaseUi.UI.Display;

namespace SELBERO.DTM.UI.Display
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public partial class ctrlDisplayConfiguration : ctrlBaseDisplayControl
	{
		/*============================================================================================================*/
		/*																											  */
		/* 							                                                  Constructor + Destructor Functions */
		/*																											  */
		/*============================================================================================================*/
		#region constructor
		/// --------------------------------------------------------------------------------------
		/// --------------------------------------------------------------------------------------
		public ctrlDisplayConfiguration()
			: base(DTM.UCPROG1.VAR.MenuConfiguration.ToString(), false)
		{
			// InitializeComponent must run first, because it creates the controls that the
			// following lines configure.
			InitializeComponent();

			// The label and the combo box share VarSerialPort, so both show the same selected
			// port.
			lblHeadlineSerialPort.VariableName = DTM.UCPROG1.VAR.LabelRs232Communication.ToString();
			lblCSerialPort.VariableName = DTM.UCPROG1.VAR.VarSerialPort.ToString();
			cmbSerialPort.VariableName = DTM.UCPROG1.VAR.VarSerialPort.ToString();
			cmbSerialPort.ItemVariable = DTM.UCPROG1.VAR.VarAvailablePorts.ToString();
			// Only the combo box gets a change handler, since it is the only control here whose
			// value the user edits directly.
			cmbSerialPort.OnChanged += new DelegateOnChanged(OnVarChanged);

			btRefreshPorts.VariableName = DTM.UCPROG1.VAR.VarScanForPorts.ToString();

			// Each caption label on the left pairs with a bordered description label on the right,
			// and each takes its own variable.
			lblHeadlinePhysicalLayer.VariableName = DTM.UCPROG1.VAR.LabelPhysicalLayer.ToString();
			lblPhsicInfo.VariableName = DTM.UCPROG1.VAR.LabelPhysicalLayerDescription.ToString();
			lblCLoad.VariableName = DTM.UCPROG1.VAR.LabelPhysicalLayerLoad.ToString();
			lblLoad.VariableName = DTM.UCPROG1.VAR.LabelPhysicalLayerLoadDescription.ToString();
			lblCLogic.VariableName = DTM.UCPROG1.VAR.LabelPhysicalLayerLogic.ToString();
			lblLogic.VariableName = DTM.UCPROG1.VAR.LabelPhysicalLayerLogicDescription.ToString();
			lblCConnect.VariableName = DTM.UCPROG1.VAR.LabelPhysicalLayerConnect.ToString();
			lblConnect.VariableName = DTM.UCPROG1.VAR.LabelPhysicalLayerConnectDescription.ToString();

		} // ctrlDisplayConfiguration()
		#endregion
		#region destructor
		/// --------------------------------------------------------------------------------------
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		/// --------------------------------------------------------------------------------------
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on the explicit dispose path, never from a
			// finalizer.
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			} // if

			// Call dispose from base class
			base.Dispose(disposing);

		} // Dispose()
		#endregion


	} // class ctrlDisplayConfiguration
}
