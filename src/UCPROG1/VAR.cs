namespace SELBERO.DTM.UCPROG1
{
	/// <summary>
	/// Ids of the DTM's variables, labels, menus, buttons and messages; the name of a member is its
	/// variable and label name. Menu ids are the function ids.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum VAR
	{
		VarDtmDeviceName = 2,
		VarDtmPicturePath = 3,
		VarMinMaxLimit = 5,
		VarInverseLimit = 6,
		VarDependencyTestValue = 7,
		VarResetDtmToDefaults = 8,
		VarDTMName = 12,
		VarDTMVersion = 13,
		VarDTMDate = 14,
		VarDeviceType = 18,
		VarDeviceFunction = 19,
		VarDeviceManufacturer = 20,
		VarDevicePartNumber = 21,
		VarTag = 22,
		VarLogLevel = 23,
		VarSerialPort = 33,
		VarAvailablePorts = 34,
		VarScanForPorts = 35,
		VarLog = 38,

		MenuConfiguration = 100,
		MenuOverview = 110,
		MenuHelp = 190,
		MenuMonitor = 200,
		MenuAbout = 300,

		LabelDeviceDescription = 1000,
		LabelAbout,
		LabelSensorInfo,
		LabelUserSpecificInfo,
		LabelRs232Communication,
		LabelPhysicalLayer,
		LabelPhysicalLayerDescription,
		LabelPhysicalLayerLoad,
		LabelPhysicalLayerLoadDescription,
		LabelPhysicalLayerLogic,
		LabelPhysicalLayerLogicDescription,
		LabelPhysicalLayerConnect,
		LabelPhysicalLayerConnectDescription,

		ButtonClose = 2000,
		ButtonApply,
		ButtonDiscard,
		ButtonDefault,
		ButtonClear,

		MsgSetPortError = 3000,
		MsgOpenPortError,
		MsgResetDtmToDefaults
	}
}
