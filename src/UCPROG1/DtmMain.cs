/*
 * Serves as the COM-visible entry point, wiring DtmComm and DtmBo together at construction. It
 * answers the host's queries for parameters, functions, information, documentation and parameter
 * updates. It creates one channel for the UCPROG1 protocol and opens help files chosen by
 * language. Documentation is built from the configuration print menu, and a received tag is copied
 * into VarTag before the base handles the rest of the parameter document. GetFunctions
 * recalculates the function list on each call.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using Jigfdt.Fdt100;
using CWGenericBase;
using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.CommunicationBase;
using SELBERO.DTM.Printing;
using SELBERO.DTM.General;
using SELBERO.DTM.DeviceDescription;
using SELBERO.DTM.USB;

namespace SELBERO.DTM.UCPROG1
{
	[System.Runtime.InteropServices.Guid(DtmConsts.CCLASSID)]
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.ProgId("QuasaVik.DtmMain")]
	public class DtmMain : CWCommDTM
	{
		/// <summary>
		/// Called during COM registration and unregistration with the registry key; both delegate
		/// to the base with the class id.
		/// </summary>
		[System.Runtime.InteropServices.ComRegisterFunction]
		public static void RegisterClass(string key)
		{
			CWBaseDTM.RegisterAll(key, DtmConsts.CCLASSID);
		}

		[System.Runtime.InteropServices.ComUnregisterFunction]
		private static void UnregisterClass(string key)
		{
			CWBaseDTM.UnregisterAll(key, DtmConsts.CCLASSID);
		}

		/// <summary>
		/// If initialization fails, only a message box is shown and construction continues. The SDK
		/// manager component is then registered and, when it implements ICompModuleProvider2, a
		/// label module is started through it.
		/// </summary>
		public DtmMain()
		{
			Tracer.TraceIn();

			Configuration.ExportMode = CWBaseDefinitions.EXPORT.NoTypicalFile;

			if (!InitializeComponents(new DtmComm(Tracer), new DtmBo(DtmDataPath)))
				MessageBox.Show("Environment could not be initialized!");

			Components.AddComponent("SDKManager", new XPComponent.CustomSDK1Manager.XPCustomManager());
			IComponent sdkManager = Components.GetComponent("SDKManager");
			if (sdkManager is ICompModuleProvider2)
			{
				ICompModuleProvider2 mp = sdkManager as ICompModuleProvider2;
				mp.StartModule("LabelModule", typeof(CodeWrights.SDKModule.LabelModule.LabelModuleBase), "", 0);
			}

			Tracer.TraceOut();
		}

		/// <summary>
		/// Declares English and German as languages and one bus category for the UCPROG1 protocol,
		/// and takes the tag from VarTag. Always returns true.
		/// </summary>
		protected override bool CalculateParameters(ref ParameterInfo ParameterInfo)
		{
			bool bResult = false;

			Tracer.TraceIn();

			// first: initialize parameter info
			ParameterInfo.Initialize(DtmDeviceName, DtmConsts.CDEV_COMPANY, CWBaseDefinitions.DTMACCESS.DI, DtmConsts.CDEV_VERSION, DtmConsts.CDEV_DATE);
			ParameterInfo.Description = ((BaseBo)BOModule).GetLangString(VAR.LabelDeviceDescription.ToString(), "");
			ParameterInfo.AddLanguage(CWBaseDefinitions.LANGUAGE_ID.LI_ENGLISH);
			ParameterInfo.AddLanguage(CWBaseDefinitions.LANGUAGE_ID.LI_GERMAN);
			ParameterInfo.AddBusCategory(UCPROG1Consts.CPROTID_UCPROG1, UCPROG1Consts.CPROTNAME_UCPROG1, CWBaseDefinitions.COMMTYPE.UNKNOWN);
			ParameterInfo.Tag = BOModule.GetObject((int)CWBaseDefinitions.DATASET.DATASET_DEFAULT, (int)VAR.VarTag).String;

			bResult = true;
			Tracer.TraceOut();

			return bResult;
		}

		/// <summary>
		/// Refreshes the port list first so the function controls see the devices attached now. It
		/// then registers one standard configuration function and three user functions, monitor,
		/// help and about; only the help entry is given no control ProgId.
		/// </summary>
		protected override bool CalculateFunctions(ref CWBaseDefinitions.FunctionInfo FuncInfo)
		{
			bool bResult = false;

			Tracer.TraceIn();
			((DtmBo)BOModule).SetAvailablePorts();

			// configuration
			FuncInfo.AddStandardFunction(
				CWBaseDefinitions.APPLIDS.FUNCDESC_ID_CONFIGURATION,		// enAppId
				"", "", DtmConsts.CFUNCID_CONFIGURATION,
				CWBaseDefinitions.STATUS.NOT_DEFINED,					// enStatus
				CWBaseDefinitions.FEATURE.DEVICE_SETTING | CWBaseDefinitions.FEATURE.ADJUSTMENTS, // enFeature
				"", "",													// category and order
				CWBaseDefinitions.DATASET.DATASET_DEFAULT,				// section in which the function appears
				DtmConsts.CGUI_PROGID_CONFIGURATION);		// ProgId of the control

			// monitor
			FuncInfo.AddUserFunction(
				((BaseBo)BOModule).GetLangString(VAR.MenuMonitor.ToString(), "#LogMonitor#"),	// name of the function in the application
				"",																				// category and order
				"",
				DtmConsts.CFUNCID_MONITOR,
				CWBaseDefinitions.STATUS.NOT_DEFINED,											// enStatus
				CWBaseDefinitions.FEATURE.DEVICE_SETTING,										// enFeature
				"", "",																			// category and order
				CWBaseDefinitions.DATASET.DATASET_DEFAULT,										// section in which the function appears
				DtmConsts.CGUI_PROGID_MONITOR);											// ProgId of the control
			// help
			FuncInfo.AddUserFunction(
				((BaseBo)BOModule).GetLangString(VAR.MenuHelp.ToString(), "#Help...#"),			// name of the function in the application
				"",															// category and order
				"",
				DtmConsts.CFUNCID_HELP,
				CWBaseDefinitions.STATUS.NOT_DEFINED,						// enStatus
				CWBaseDefinitions.FEATURE.NONE,								// enFeature
				"", "",														// category and order
				CWBaseDefinitions.DATASET.DATASET_DEFAULT);					// section in which the function appears

			// about
			FuncInfo.AddUserFunction(
				((BaseBo)BOModule).GetLangString(VAR.LabelAbout.ToString(), "#About#"),			// name of the function in the application
				"",															// category and order
				"",
				DtmConsts.CFUNCID_ABOUT,
				CWBaseDefinitions.STATUS.NOT_DEFINED,						// enStatus
				CWBaseDefinitions.FEATURE.DEVICE_SETTING,					// enFeature
				"", "",														// category and order
				CWBaseDefinitions.DATASET.DATASET_DEFAULT,					// section in which the function appears
				DtmConsts.CGUI_PROGID_ABOUT);						// ProgId of the control

			bResult = true;
			Tracer.TraceOut();

			return bResult;
		}

		/// <summary>
		/// Creates a single channel, named after the protocol, that supports only the UCPROG1
		/// protocol id; always returns true.
		/// </summary>
		protected override bool InitializeChannels(string deviceName)
		{
			bool bResult = false;
			string[] usSuppChannel = new string[1];
			usSuppChannel[0] = UCPROG1Consts.CPROTID_UCPROG1;

			AddChannel(new DtmChannel(UCPROG1Consts.CPROTNAME_UCPROG1, this, CommModule, BOModule, usSuppChannel));

			bResult = true;

			return bResult;
		}

		protected override bool CheckLicense(string DtmDeviceName)
		{
			return true;
		}

		protected override void UncheckLicense()
		{
		}

		/// <summary>
		/// Functions are recalculated before the base builds the reply. If recalculation fails, the
		/// base is not called and false is returned.
		/// </summary>
		protected override bool HandleIDtm_GetFunctions(string operationState, ref string FktInfo)
		{
			bool bResult = false;
			Tracer.TraceIn();

			// recalculates the functions
			bResult = RecalculateFunctions(false);
			if (bResult)
				bResult = base.HandleIDtm_GetFunctions(operationState, ref FktInfo);

			Tracer.TraceOut();

			return bResult;
		}

		/// <summary>
		/// Only MenuHelp is handled here; for any other id the result is false and no finished
		/// event is raised. "$(LCID)" in the help filename becomes the language id in hex, so 1031
		/// gives "407". If that file does not exist, the default help filename is used after the
		/// same substitution, and its launch result is reported.
		/// </summary>
		protected override bool HandleIDtm_InvokeFunctionRequest(string invokeId, long functionId, string functionCall)
		{
			bool bResult = false;
			Tracer.TraceIn();

			bool bInvokedFinished = false;

			switch (functionId)
			{
				case (int)VAR.MenuHelp:
					{
						string strHelpfile = "";
						strHelpfile = ((BaseBo)BOModule).DeviceDescriptor.HelpFilename.Replace("$(LCID)", LanguageId.ToString("X"));
						if (!File.Exists(strHelpfile))
						{
							strHelpfile = ((BaseBo)BOModule).DeviceDescriptor.DefHelpFilename.Replace("$(LCID)", LanguageId.ToString("X"));
						}
						bResult = ToolFunctions.RunShellExecute(strHelpfile);
						bInvokedFinished = true;
						break;
					}
			}
			if (bInvokedFinished)
				Events.OnInvokedFunctionFinished(invokeId, bResult);

			Tracer.TraceOut();

			return bResult;
		}

		/// <summary>
		/// Adds one device-type entry per name in the device descriptor list; a null list adds
		/// none.
		/// </summary>
		protected override void HandleIDtmInformation_GetInformation(ref InformationInfo DtmInfo)
		{
			Tracer.TraceIn();

			string[] dList = null;

			DtmInfo.Initialize(DtmConsts.CDEV_MODULE, DtmConsts.CDEV_COMPANY,
				CWBaseDefinitions.DTMACCESS.DI, DtmConsts.CDEV_VERSION, DtmConsts.CDEV_DATE);
			dList = ((BaseBo)BOModule).DeviceDescriptorList.GetDeviceNameList();
			if (dList != null)
			{
				for (int i = 0; i < dList.Length; i++)
					DtmInfo.AddDeviceType(DtmConsts.GetDTMInfo(dList[i], DtmDataPath));
			}

			Tracer.TraceOut();
		}

		/// <summary>
		/// Only the MenuConfiguration id maps to a print menu; any other id, a missing menu or
		/// empty XML yields false.
		/// </summary>
		protected override bool HandleIDtmDocumentation_GetDocumentation(string strXMLFDTFunctionCall, int functionId, ref string strXMLFDTDocumentation)
		{
			bool bResult = false;

			Tracer.TraceIn();

			string strMenu = "";

			switch (functionId)
			{
				case (int)VAR.MenuConfiguration:
					strMenu = VAR.MenuConfiguration.ToString();
					break;
			}
			if (strMenu != "")
			{
				PrintRootMenu enhancedPrintMenu = ((BaseBo)BOModule).GetPrintMenu(strMenu);
				if (enhancedPrintMenu != null)
				{
					strXMLFDTDocumentation = enhancedPrintMenu.GetPrintXml(this);
					bResult = (strXMLFDTDocumentation != "");
				}
			}
			Tracer.TraceOut();

			return bResult;
		}

		/// <summary>
		/// A tag attribute on the DtmDevice element is written to VarTag and marked as set by the
		/// DTM before the base processes the document. Without that attribute, VarTag is left
		/// unchanged.
		/// </summary>
		protected override bool HandleIDtmParameter_SetParameters(string parameterPath, string FdtXmlDocument)
		{
			bool bResult = false;

			Tracer.TraceIn();

			XmlSeeker seeker = new XmlSeeker(FdtXmlDocument);
			XmlNode node = null;

			// Tag received
			node = seeker.SelectSingleNode("//x:FDT/x:DtmDevice/@fdt:tag");
			if (node != null)
			{
				CWGenericDataType c = ((BaseBo)BOModule).GetObject((int)CWBaseDefinitions.DATASET.DATASET_DEFAULT, (int)VAR.VarTag);
				c.Value = node.InnerText;
				c.Status = CWBaseDefinitions.OBJECT_STATUS.STATUS_DTM_SET;
			}

			bResult = base.HandleIDtmParameter_SetParameters(parameterPath, FdtXmlDocument);

			Tracer.TraceOut();

			return bResult;
		}

	} // class DtmMain
} // namespace SELBERO.DTM.UCPROG1
