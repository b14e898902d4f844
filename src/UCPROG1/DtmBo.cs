/*
 * Holds the device's dataset: it registers each variable with its default, persistence and
 * read-only handling, builds the print menu tree used for documentation, and keeps a selectable
 * port list in VarAvailablePorts. The list is rebuilt from the devices currently attached at
 * several points: after persistent data is loaded, at the end of dataset setup, whenever
 * communication is set or released, and when the GUI writes VarScanForPorts. Each rebuild compares
 * the stored VarSerialPort with the devices found. GUI writes go through WriteGUIValue, which runs
 * its side effects before handing the value to the base class.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CWGenericBase;
using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.CommunicationBase;
using SELBERO.DTM.Printing;
using SELBERO.DTM.General;
using SELBERO.DTM.DeviceDescription;
using SELBERO.DTM.USB;

namespace SELBERO.DTM.UCPROG1
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class DtmBo : BaseBo
	{
		public DtmBo(string datapath) : base(datapath) {}

		/// <summary>
		/// Rebuilds VarAvailablePorts as a pipe-separated list of key=label entries. It starts with
		/// an empty key for the "use first available port" choice, then adds the stored port marked
		/// NOT AVAILABLE if no device has that serial number, then one entry per device labelled
		/// with its version. Example: stored "A1" and one device "B2" with version "1.3" give "=use
		/// first available port|A1=A1 (NOT AVAILABLE)|B2=B2 (1.3)|".
		/// </summary>
		internal void SetAvailablePorts()
		{
			List<HidDeviceUCProg1> portList = UCPROG1RS232Communication.GetAvailablePorts();
			bool portfound = false;
			String serialPortList = "";
			String portToUse = GetObject((int)CWBaseDefinitions.DATASET.DATASET_DEFAULT, (int)VAR.VarSerialPort).String;

			serialPortList = "=" + GetLangString("LabelUseFirstPort", "use first available port") + "|";

			// An empty stored port means the first-port choice is selected, so it is never flagged
			// as missing.
			if (portToUse == "")
				portfound = true;
			else
			{
				foreach (HidDeviceUCProg1 currPort in portList)
				{
					if (currPort.SerialNumber == portToUse)
					{
						portfound = true;
						break;
					}
				}
			}

			// Keeping the missing port in the list lets the stored selection still appear,
			// labelled, when no attached device reports it.
			if (!portfound)
				serialPortList += portToUse + "=" + portToUse + " (NOT AVAILABLE)|";

			foreach (HidDeviceUCProg1 currPort in portList)
			{
				String portStr = currPort.SerialNumber;
				serialPortList += portStr + "=" + portStr + " (" + currPort.Version + ")|";
			}

			GetObject((int)CWBaseDefinitions.DATASET.DATASET_DEFAULT, (int)VAR.VarAvailablePorts).Value = serialPortList;
		}
		public override void LoadPersistentData(System.Collections.Hashtable dict)
		{
			// The base restores saved values first, so the rebuild below compares against the
			// restored VarSerialPort.
			base.LoadPersistentData(dict);
			SetAvailablePorts();
		}

		/// <summary>
		/// Registers every variable of the default dataset, then assembles the print tree. The root
		/// configuration menu holds an overview. The overview holds a sensor-info group with the
		/// manufacturer, type, function and part-number variables, plus a user area that holds a
		/// tag group and an RS232 group with the serial port.
		/// </summary>
		protected override void OnInitializeDataset(DeviceDescription.DeviceDescriptor devdesc)
		{
			Tracer.TraceIn();

			// 2: DTM Device Name
			AddObjectInt((int)VAR.VarDtmDeviceName, devdesc.DeviceName);

			// 3: Picture used on PRandC
			AddObjectInt((int)VAR.VarDtmPicturePath, devdesc.DevicePicture);

			// 12: DTM Name
			AddObjectInt((int)VAR.VarDTMName, devdesc.DeviceName);

			// 13: DTM Version
			AddObjectInt((int)VAR.VarDTMVersion, DtmConsts.CDEV_VERSION);

			// 14: DTM Date
			AddObjectInt((int)VAR.VarDTMDate, DtmConsts.CDEV_DATE.ToShortDateString());

			// 20: Device Manufacturer
			AddObjectInt((int)VAR.VarDeviceManufacturer, DtmConsts.CDEV_COMPANY, "", PERSISTENT.ALWAYS, -1, true);

			// 18: Device Type
			AddObjectInt((int)VAR.VarDeviceType, DtmConsts.CDEV_MODULE, "", PERSISTENT.ALWAYS, -1, true);

			// 19: Device function
			AddObjectInt((int)VAR.VarDeviceFunction, GetLangString(VAR.LabelDeviceDescription.ToString(), ""), "", PERSISTENT.ALWAYS, -1, true);

			// 21: Device Part Number
			AddObjectInt((int)VAR.VarDevicePartNumber, devdesc.DevicePartnumber, "", PERSISTENT.ALWAYS, -1, true);

			// 22: Tag
			AddObjectInt((int)VAR.VarTag, "", "", PERSISTENT.STORE_AND_AUTORESTORE, -1, true, new CWGenericBase.ObjectChanged(OnTagChanged), SELBERO.DTM.BusinessObject.enumReadOnlyHandling.READONLY_USER, false, false);

			// 23: Log level
			AddObjectInt((int)VAR.VarLogLevel, "");

			// 33: Serial Number (or USB address)
			AddObjectInt((int)VAR.VarSerialPort, "", "", PERSISTENT.STORE_AND_AUTORESTORE, -1, true, null, SELBERO.DTM.BusinessObject.enumReadOnlyHandling.READONLY_USER, true, false);

			// 34: Available Ports (list)
			AddObjectInt((int)VAR.VarAvailablePorts, "", "", PERSISTENT.ALWAYS, -1, true, null, SELBERO.DTM.BusinessObject.enumReadOnlyHandling.READONLY_USER);

			// 35: Refresh/scan for ports
			AddObjectInt((int)VAR.VarScanForPorts, 0, "", PERSISTENT.ALWAYS, -1, true);

			// 5: Min/Max limit (min <= x <= max)
			AddObjectInt((int)VAR.VarMinMaxLimit, 0, "", PERSISTENT.ALWAYS, -1, true);

			// 6: Min/Max limit (x <= min || max <= x)
			AddObjectInt((int)VAR.VarInverseLimit, 0, "", PERSISTENT.ALWAYS, -1, true);

			// 7: Dependent value
			AddObjectInt((int)VAR.VarDependencyTestValue, 0, "", PERSISTENT.ALWAYS, -1, true);

			// 8: Reset DTM to default values
			AddObjectInt((int)VAR.VarResetDtmToDefaults, 0, "", PERSISTENT.ALWAYS);

			// 38: VarLog
			AddObjectInt((int)VAR.VarLog, "", "", PERSISTENT.ALWAYS, -1, true);

			// Printing: menues

			// first: the "root" menu
			PrintRootMenu devConfigMenu = new PrintRootMenu(Tracer, VAR.MenuConfiguration.ToString());
			PrintMenu devOverviewMenu = null;
			PrintMenu prGroupMenu = null;
			PrintMenu prUserAreaMenu = null;

			// let the node be managed by the layer
			AddPrintMenu(devConfigMenu);

			// configuration menu for each device class which holds the different groups

			// common menu for each device class
			devOverviewMenu = new PrintMenu(Tracer, VAR.MenuOverview.ToString());
			devConfigMenu.AddSubNode(devOverviewMenu);

			prGroupMenu = new PrintMenu(Tracer, VAR.LabelSensorInfo.ToString());
			prGroupMenu.AddSubNode(new PrintVariable(Tracer, VAR.VarDeviceManufacturer.ToString()));
			prGroupMenu.AddSubNode(new PrintVariable(Tracer, VAR.VarDeviceType.ToString()));
			prGroupMenu.AddSubNode(new PrintVariable(Tracer, VAR.VarDeviceFunction.ToString()));
			prGroupMenu.AddSubNode(new PrintVariable(Tracer, VAR.VarDevicePartNumber.ToString()));
			devOverviewMenu.AddSubNode(prGroupMenu);

			// The user area reuses the MenuConfiguration label as its name but is a separate node
			// beneath the overview.
			prUserAreaMenu = new PrintMenu(Tracer, VAR.MenuConfiguration.ToString());
			devOverviewMenu.AddSubNode(prUserAreaMenu);

			// menu used to print parameter that are user specified
			prGroupMenu = new PrintMenu(Tracer, VAR.LabelUserSpecificInfo.ToString());
			prGroupMenu.AddSubNode(new PrintVariable(Tracer, VAR.VarTag.ToString()));
			prUserAreaMenu.AddSubNode(prGroupMenu);

			// comm group
			prGroupMenu = new PrintMenu(Tracer, VAR.LabelRs232Communication.ToString());
			prGroupMenu.AddSubNode(new PrintVariable(Tracer, VAR.VarSerialPort.ToString()));
			prUserAreaMenu.AddSubNode(prGroupMenu);

			// Runs last because it reads VarSerialPort and writes VarAvailablePorts, which exist
			// only once registered above.
			SetAvailablePorts();

			Tracer.TraceOut();
		}

		/// <summary>
		/// Maps a numeric id back to its VAR enum name; an id not defined in VAR comes back as its
		/// number in text.
		/// </summary>
		protected override string GetVariableName(int var)
		{
			return ((VAR)var).ToString();
		}

		/// <summary>
		/// Opposite of OnCommunicationSet: the port choice and the rescan trigger become read-only
		/// while the list is still refreshed.
		/// </summary>
		protected override void OnCommunicationReleased()
		{
			GetObject((int)CWBaseDefinitions.DATASET.DATASET_DEFAULT, (int)VAR.VarSerialPort).Handling = CWBaseDefinitions.HANDLING.READONLY;
			GetObject((int)CWBaseDefinitions.DATASET.DATASET_DEFAULT, (int)VAR.VarScanForPorts).Handling = CWBaseDefinitions.HANDLING.READONLY;
			SetAvailablePorts();
		}

		protected override void OnCommunicationSet()
		{
			GetObject((int)CWBaseDefinitions.DATASET.DATASET_DEFAULT, (int)VAR.VarSerialPort).Handling = CWBaseDefinitions.HANDLING.READWRITE;
			GetObject((int)CWBaseDefinitions.DATASET.DATASET_DEFAULT, (int)VAR.VarScanForPorts).Handling = CWBaseDefinitions.HANDLING.READWRITE;
			SetAvailablePorts();
		}

		/// <summary>
		/// Runs the side effect for the reset and rescan triggers before the base stores the value.
		/// For every id, including these two, the result is whatever the base write reports.
		/// </summary>
		public override bool WriteGUIValue(CWBaseDefinitions.DATASET enDataSet, int ObjectId, object Value)
		{
			bool bResult = false;

			switch (ObjectId)
			{
				case (int)VAR.VarResetDtmToDefaults:
					ResetAllValuesToDefault(VAR.MsgResetDtmToDefaults.ToString());
					break;

				case (int)VAR.VarScanForPorts:
					SetAvailablePorts();
					break;
			}
			bResult = base.WriteGUIValue(enDataSet, ObjectId, Value);
			return bResult;
		}
	} // class DtmBo
} // namespace SELBERO.DTM.UCPROG1
