// Stand-in for the DTM framework's generic base (CWGenericBase): DTM, communication module, business
// object, channel, XML converter and their data types, with the plain behaviour that this project's
// code rests on. Written from the project's callers; not the real framework.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Win32;
using CWBaseDefinitions;
using Jigfdt.Fdt100;
using CodeWrights.JobManager;

namespace SELBERO.DTM
{
	public enum DTMDataSetInstances { DATASET_InstanceInfo = 4 }
	public enum DTMInstanceInfoVariableOffset { DIT_DeviceName = 1 }
}

namespace CWGenericBase
{
	/// <summary>Tracing does nothing here.</summary>
	public class CWTracer
	{
		public void TraceIn() { }
		public void TraceOut() { }
	}

	public delegate void ObjectChanged(CWGenericDataType obj);

	/// <summary>One variable of a dataset; raises ValueChanged each time it is set.</summary>
	public class CWGenericDataType
	{
		private object m_Value;

		public CWGenericDataType(int id, string name, object value)
		{
			Id = id;
			Name = name;
			Default = value;
			m_Value = value;
			Validity = true;
		}

		public event ObjectChanged ValueChanged;

		public int Id { get; private set; }
		public string Name { get; private set; }
		public object Default { get; private set; }
		public bool Validity { get; set; }
		public bool ToBeWritten { get; set; }
		public OBJECT_STATUS Status { get; set; }
		public HANDLING Handling { get; set; }

		public object Value
		{
			get { return m_Value; }
			set
			{
				m_Value = value;
				if (ValueChanged != null)
					ValueChanged(this);
			}
		}

		public string String
		{
			get { return Convert.ToString(m_Value, CultureInfo.InvariantCulture) ?? ""; }
		}

		public int Int
		{
			get { try { return Convert.ToInt32(m_Value, CultureInfo.InvariantCulture); } catch { return 0; } }
		}

		public float Float
		{
			get { try { return Convert.ToSingle(m_Value, CultureInfo.InvariantCulture); } catch { return 0f; } }
		}
	}

	/// <summary>XPath over an FDT document: x: is its default namespace, fdt: its fdt prefix.</summary>
	public class XmlSeeker
	{
		private XmlDocument m_Doc = new XmlDocument();
		private XmlNamespaceManager m_Ns;

		public XmlSeeker(string xml)
		{
			m_Doc.LoadXml(xml);
			m_Ns = new XmlNamespaceManager(m_Doc.NameTable);
			m_Ns.AddNamespace("x", m_Doc.DocumentElement.NamespaceURI);
			string fdt = m_Doc.DocumentElement.GetNamespaceOfPrefix("fdt");
			if (fdt != "")
				m_Ns.AddNamespace("fdt", fdt);
		}

		public XmlNode SelectSingleNode(string xpath)
		{
			return m_Doc.SelectSingleNode(xpath, m_Ns);
		}
	}

	/// <summary>The DTM's label texts, read from Labels.txt (lines id=text) in its data folder.</summary>
	public class PacResource
	{
		private Dictionary<string, string> m_Labels = new Dictionary<string, string>();

		public PacResource(string datapath)
		{
			string file = Path.Combine(datapath, "Labels.txt");
			if (File.Exists(file))
			{
				foreach (string line in File.ReadAllLines(file))
				{
					int index = line.IndexOf('=');
					if (index > 0 && !line.StartsWith("#"))
						m_Labels[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
				}
			}
		}

		public string GetLabel(string id, string def)
		{
			string text;
			return m_Labels.TryGetValue(id, out text) ? text : def;
		}
	}

	public class BaseConnectInfo
	{
		public BaseConnectInfo(IFdtCommunicationEvents callBack, string invokeId, string strConnectRequestDoc)
		{
			CallBack = callBack;
			InvokeId = invokeId;
		}

		public IFdtCommunicationEvents CallBack { get; private set; }
		public string InvokeId { get; private set; }
		public string CommRef { get; set; }
	}

	public class BaseTransactionInfo
	{
		public string CommRef { get; set; }
		public string InvokeID { get; set; }
		public BaseConnectInfo ContextInfo { get; set; }
		public string FieldbusFrameRequest { get; set; }
		public string FieldbusFrameResponse { get; set; }
		public COMMUNICATION_ERROR CommError { get; set; }
	}

	public class TransactionQueue : Queue<BaseTransactionInfo> { }

	/// <summary>A block of transactions run for a transaction callback; it carries nothing here.</summary>
	public class TransactionBlock { }

	public interface ITransactionCallback
	{
		void OnTransactionBlockStateChange(TransactionBlock TBlock, TBLOCK_STATE blockState);
		void OnTransactionResponse(BaseTransactionInfo TInfo);
	}

	public interface IComponent { }

	public interface ICompModuleProvider2
	{
		bool StartModule(string name, Type moduleType, string parameter, int flags);
	}

	public class ComponentList
	{
		private Dictionary<string, IComponent> m_Components = new Dictionary<string, IComponent>();

		public void AddComponent(string name, IComponent component) { m_Components[name] = component; }

		public IComponent GetComponent(string name)
		{
			IComponent c;
			return m_Components.TryGetValue(name, out c) ? c : null;
		}
	}

	/// <summary>Catalog information of a DTM, written as the information document.</summary>
	public class InformationInfo
	{
		private XElement m_Element = new XElement("DtmInfo");

		public void Initialize(string name, string vendor, DTMACCESS access, string version, DateTime date)
		{
			m_Element = new XElement("DtmInfo", new XAttribute("name", name), new XAttribute("vendor", vendor),
				new XAttribute("access", access), new XAttribute("version", version), new XAttribute("date", date.ToString("yyyy-MM-dd")));
		}

		public void AddDeviceType(DeviceTypeInfo info) { m_Element.Add(info.Element); }

		public string ToXml() { return new XElement("FDT", m_Element).ToString(); }
	}

	/// <summary>Parameters of a DTM instance, written as the parameter document.</summary>
	public class ParameterInfo
	{
		private DeviceTypeInfo m_Info;

		public string Description { get; set; }
		public string Tag { get; set; }

		public void Initialize(string name, string vendor, DTMACCESS access, string version, DateTime date)
		{
			m_Info = new DeviceTypeInfo(name, vendor, "", "", "", access, version, date);
		}

		public void AddLanguage(LANGUAGE_ID lang) { m_Info.AddLanguage(lang); }

		public void AddBusCategory(string id, string name, COMMTYPE type) { m_Info.AddBusCategory(id, name, type); }

		public string ToXml()
		{
			XElement e = new XElement("DtmDevice", m_Info.Element.Attributes(), new XAttribute("description", Description ?? ""),
				new XAttribute("tag", Tag ?? ""), m_Info.Element.Elements());
			return new XElement("FDT", e).ToString();
		}
	}

	/// <summary>Forwards the DTM's events to the frame's callbacks.</summary>
	public class DtmEvents
	{
		private CWBaseDTM m_Dtm;

		internal DtmEvents(CWBaseDTM dtm) { m_Dtm = dtm; }

		public void OnErrorMessage(string message)
		{
			if (m_Dtm.Frame != null) m_Dtm.Frame.OnErrorMessage(m_Dtm.SystemTag, message);
		}

		public void OnInvokedFunctionFinished(string invokeId, bool success)
		{
			if (m_Dtm.Frame != null) m_Dtm.Frame.OnInvokedFunctionFinished(invokeId, success);
		}

		public void OnOnlineStateChanged(FDT_STATE state)
		{
			if (m_Dtm.Frame != null) m_Dtm.Frame.OnOnlineStateChanged(m_Dtm.SystemTag, state.ToString());
		}

		public void OnParameterChanged(string name, string value)
		{
			if (m_Dtm.Frame != null) m_Dtm.Frame.OnParameterChanged(m_Dtm.SystemTag, name, value);
		}
	}

	/// <summary>The frame's topology as the DTM sees it.</summary>
	public class DtmTopology
	{
		private CWBaseDTM m_Dtm;

		internal DtmTopology(CWBaseDTM dtm) { m_Dtm = dtm; }

		public bool GetChildNodes(string systemTag, string channelPath, out string[] childNodes)
		{
			childNodes = null;
			return m_Dtm.Frame != null && m_Dtm.Frame.GetChildNodes(systemTag, channelPath, out childNodes);
		}
	}

	public class DtmConfiguration
	{
		public EXPORT ExportMode { get; set; }
	}

	public class CommConfiguration
	{
		public bool DirectConnect { get; set; }
	}

	/// <summary>
	/// Base of a DTM: the frame's calls land in the Handle*/Calculate* overrides, Events forwards to
	/// the frame.
	/// </summary>
	public abstract class CWBaseDTM : IDisposable
	{
		private const string CCLASSES = @"Software\Classes\CLSID\{";
		private const string CCATEGORY = @"}\Implemented Categories\FDT DTM";
		private List<CWChannel> m_Channels = new List<CWChannel>();
		private FunctionInfo m_Functions;
		private clsJobManager m_JobManager;

		protected CWBaseDTM()
		{
			Tracer = new CWTracer();
			Configuration = new DtmConfiguration();
			Components = new ComponentList();
			Events = new DtmEvents(this);
			Topology = new DtmTopology(this);
			Resource = new PacResource(DtmDataPath);
			LanguageId = 0x409;
			SystemTag = "";
			DtmDeviceName = "";
		}

		public static void RegisterAll(string key, string clsid)
		{
			Registry.CurrentUser.CreateSubKey(CCLASSES + clsid + CCATEGORY).Close();
		}

		public static void UnregisterAll(string key, string clsid)
		{
			Registry.CurrentUser.DeleteSubKeyTree(CCLASSES + clsid + CCATEGORY, false);
		}

		public CWTracer Tracer { get; private set; }
		public DtmConfiguration Configuration { get; private set; }
		public ComponentList Components { get; private set; }
		public DtmEvents Events { get; private set; }
		public DtmTopology Topology { get; private set; }
		public PacResource Resource { get; private set; }
		public CWBaseComm CommModule { get; private set; }
		public CWBaseBusinessObject BOModule { get; private set; }
		public IFdtContainer Frame { get; private set; }
		public string SystemTag { get; private set; }
		public string DtmDeviceName { get; private set; }
		public int LanguageId { get; set; }

		/// <summary>The data folder beside the DTM's assembly.</summary>
		public virtual string DtmDataPath
		{
			get { return Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), "data"); }
		}

		public clsJobManager JobManager
		{
			get
			{
				lock (m_Channels)
				{
					if (m_JobManager == null)
						m_JobManager = new clsJobManager();
					return m_JobManager;
				}
			}
		}

		public CWChannel[] Channels { get { return m_Channels.ToArray(); } }

		protected bool InitializeComponents(CWBaseComm comm, CWBaseBusinessObject bo)
		{
			CommModule = comm;
			BOModule = bo;
			bo.DTMModule = this;
			comm.Initialize(this, bo);
			return true;
		}

		protected void AddChannel(CWChannel channel) { m_Channels.Add(channel); }

		protected virtual bool CheckLicense(string DtmDeviceName) { return false; }
		protected virtual void UncheckLicense() { }
		protected virtual bool InitializeChannels(string deviceName) { return true; }
		protected virtual bool CalculateParameters(ref ParameterInfo ParameterInfo) { return false; }
		protected virtual bool CalculateFunctions(ref FunctionInfo FuncInfo) { return false; }
		protected virtual void HandleIDtmInformation_GetInformation(ref InformationInfo DtmInfo) { }
		protected virtual bool HandleIDtm_InvokeFunctionRequest(string invokeId, long functionId, string functionCall) { return false; }
		protected virtual bool HandleIDtmDocumentation_GetDocumentation(string call, int functionId, ref string doc) { return false; }
		protected virtual bool HandleIDtmParameter_SetParameters(string parameterPath, string FdtXmlDocument) { return true; }

		protected bool RecalculateFunctions(bool notify)
		{
			FunctionInfo info = new FunctionInfo();
			bool bResult = CalculateFunctions(ref info);
			m_Functions = bResult ? info : null;
			return bResult;
		}

		protected virtual bool HandleIDtm_GetFunctions(string operationState, ref string FktInfo)
		{
			if (m_Functions == null)
				RecalculateFunctions(false);
			FktInfo = m_Functions != null ? m_Functions.ToXml() : "";
			return m_Functions != null;
		}

		// The frame's calls

		public bool Environment(string systemTag, IFdtContainer frame)
		{
			SystemTag = systemTag;
			Frame = frame;
			return true;
		}

		/// <summary>A new instance of a device type: licence, dataset and channels.</summary>
		public bool InitNew(string deviceType)
		{
			bool bResult = CheckLicense(deviceType);
			if (bResult)
			{
				DtmDeviceName = deviceType;
				bResult = BOModule.InitializeDataset(deviceType) && InitializeChannels(deviceType);
			}
			return bResult;
		}

		public string GetInformation()
		{
			InformationInfo info = new InformationInfo();
			HandleIDtmInformation_GetInformation(ref info);
			return info.ToXml();
		}

		public string GetParameters()
		{
			ParameterInfo info = new ParameterInfo();
			return CalculateParameters(ref info) ? info.ToXml() : "";
		}

		public bool SetParameters(string parameterPath, string xml)
		{
			return HandleIDtmParameter_SetParameters(parameterPath, xml);
		}

		public string GetFunctions(string operationState)
		{
			string xml = "";
			return HandleIDtm_GetFunctions(operationState, ref xml) ? xml : "";
		}

		public bool InvokeFunctionRequest(string invokeId, int functionId)
		{
			return HandleIDtm_InvokeFunctionRequest(invokeId, functionId, "");
		}

		public string GetDocumentation(int functionId)
		{
			string xml = "";
			return HandleIDtmDocumentation_GetDocumentation("", functionId, ref xml) ? xml : "";
		}

		public void SetCommunication() { BOModule.NotifyCommunication(true); }

		public void ReleaseCommunication() { BOModule.NotifyCommunication(false); }

		public void Dispose()
		{
			UncheckLicense();
			foreach (CWChannel channel in m_Channels)
				channel.Dispose();
			if (CommModule != null)
				CommModule.Release();
			if (m_JobManager != null)
				m_JobManager.Dispose();
		}
	}

	/// <summary>Base of a communication module; state changes reach the frame.</summary>
	public abstract class CWBaseComm
	{
		protected CWBaseComm()
		{
			Configuration = new CommConfiguration();
			CommunicationReference = "";
		}

		public CWTracer Tracer { get; private set; }
		public CWBaseDTM DTMModule { get; private set; }
		public CWBaseBusinessObject BOModule { get; private set; }
		public CommConfiguration Configuration { get; private set; }
		public string CommunicationReference { get; set; }

		internal void Initialize(CWBaseDTM dtm, CWBaseBusinessObject bo)
		{
			DTMModule = dtm;
			BOModule = bo;
			Tracer = dtm.Tracer;
			OnInitialized();
		}

		public void Release() { OnRelease(); }

		protected virtual void OnInitialized() { }
		protected virtual void OnRelease() { }
		public virtual bool ConnectRequest() { return false; }
		public virtual bool DisconnectRequest() { return false; }

		protected void FDTStateChangeRequest(FDT_STATE state)
		{
			DTMModule.Events.OnOnlineStateChanged(state);
		}
	}

	/// <summary>Variables per dataset; the framework's own standard variables are there from the start.</summary>
	public abstract class CWBaseBusinessObject
	{
		private Dictionary<int, Dictionary<int, CWGenericDataType>> m_Datasets = new Dictionary<int, Dictionary<int, CWGenericDataType>>();

		protected CWBaseBusinessObject()
		{
			Tracer = new CWTracer();
			AddObject((int)DATASET.DTMINFO, (int)DTMINFOINDEXES.COMPORT, "COMPORT", "");
			AddObject((int)SELBERO.DTM.DTMDataSetInstances.DATASET_InstanceInfo, (int)SELBERO.DTM.DTMInstanceInfoVariableOffset.DIT_DeviceName, "DIT_DeviceName", "");
		}

		public CWTracer Tracer { get; private set; }
		public CWBaseDTM DTMModule { get; internal set; }

		public CWGenericDataType GetObject(DATASET dataset, int id)
		{
			return GetObject((int)dataset, id);
		}

		public CWGenericDataType GetObject(int dataset, int id)
		{
			Dictionary<int, CWGenericDataType> set;
			CWGenericDataType obj = null;
			if (m_Datasets.TryGetValue(dataset, out set))
				set.TryGetValue(id, out obj);
			return obj;
		}

		protected internal IEnumerable<CWGenericDataType> GetObjects(DATASET dataset)
		{
			Dictionary<int, CWGenericDataType> set;
			return m_Datasets.TryGetValue((int)dataset, out set) ? set.Values : (IEnumerable<CWGenericDataType>)new CWGenericDataType[0];
		}

		protected CWGenericDataType AddObject(int dataset, int id, string name, object value)
		{
			if (!m_Datasets.ContainsKey(dataset))
				m_Datasets[dataset] = new Dictionary<int, CWGenericDataType>();
			CWGenericDataType obj = new CWGenericDataType(id, name, value);
			m_Datasets[dataset][id] = obj;
			return obj;
		}

		internal virtual bool InitializeDataset(string deviceType)
		{
			GetObject((int)SELBERO.DTM.DTMDataSetInstances.DATASET_InstanceInfo, (int)SELBERO.DTM.DTMInstanceInfoVariableOffset.DIT_DeviceName).Value = deviceType;
			return true;
		}

		internal void NotifyCommunication(bool set)
		{
			if (set)
				OnCommunicationSet();
			else
				OnCommunicationReleased();
		}

		protected virtual void OnCommunicationSet() { }
		protected virtual void OnCommunicationReleased() { }
	}

	/// <summary>Turns transactions into the fieldbus frames of one protocol and back.</summary>
	public abstract class CWBaseXMLConverter
	{
		public CWBaseComm CommModule { get; set; }

		public abstract string ProtocolId();
		public abstract string GetCommRefInTransaction(string strXMLTransactionDoc);
		public abstract BaseConnectInfo ConvertConnectRequest(IFdtCommunicationEvents callBack, string invokeId, string protocolId, string fieldbusFrame);
		public abstract string ConnectRequest();
		public abstract string ConvertConnectResponse(bool bResult, BaseConnectInfo CInfo);
		public abstract string ConvertDisconnectResponse(bool bResult, BaseConnectInfo CInfo);
		public abstract string DisconnectRequest();
		public abstract bool ConvertTransactionRequest(BaseTransactionInfo TInfo);
		public abstract bool ConvertTransactionResponse(BaseTransactionInfo TInfo);
		public abstract BaseTransactionInfo ConvertTransactionRequest(CWChannel channel, string invokeId, string strXMLDoc);
		public abstract bool ConvertFailedTransactionResponse(BaseTransactionInfo TInfo, COMMUNICATION_ERROR error);
		public abstract bool ConvertIFdtCommunicationEvent_OnTransactionResponse(BaseTransactionInfo TInfo);

		/// <summary>Takes the communication reference of a ConnectResponse; false for any other answer.</summary>
		public virtual bool ConvertIFdtCommunicationEvent_OnConnectResponse(string response, ref string CommRef)
		{
			XmlNode node = null;
			try
			{
				node = new XmlSeeker(response).SelectSingleNode("//x:FDT/x:ConnectResponse/@communicationReference");
			}
			catch (XmlException)
			{
			}
			if (node != null)
				CommRef = node.Value;
			return node != null;
		}
	}

	/// <summary>
	/// A channel that child DTMs connect to: connect requests go through the XML converter and the
	/// comm module, transactions to HandleIFdtCommunication_TransactionRequest.
	/// </summary>
	public class CWChannel : IDisposable
	{
		private CWBaseXMLConverter m_Converter;
		private Dictionary<string, BaseConnectInfo> m_Connections = new Dictionary<string, BaseConnectInfo>();

		public CWChannel(string ChannelName, CWBaseDTM DTMModule, CWBaseComm CommunicationModule, CWBaseBusinessObject BOModule,
			bool bFlag, string[] supportedProtocols)
		{
			this.ChannelName = ChannelName;
			this.DTMModule = DTMModule;
			this.CommModule = CommunicationModule;
			this.BOModule = BOModule;
		}

		public string ChannelName { get; private set; }
		public string ChannelPath { get { return ChannelName; } }
		public CWBaseDTM DTMModule { get; private set; }
		public CWBaseComm CommModule { get; private set; }
		public CWBaseBusinessObject BOModule { get; private set; }
		public CWTracer Tracer { get { return DTMModule.Tracer; } }
		public CWBaseXMLConverter XMLConverter { get { return m_Converter; } }

		protected CWBaseXMLConverter SetXMLConverter
		{
			set
			{
				m_Converter = value;
				m_Converter.CommModule = CommModule;
			}
		}

		// IFdtCommunication, called by the child

		public bool ConnectRequest(IFdtCommunicationEvents callBack, string invokeId, string protocolId, string fieldbusFrame)
		{
			BaseConnectInfo info = m_Converter.ConvertConnectRequest(callBack, invokeId, protocolId, fieldbusFrame);
			bool bResult = info != null;
			if (bResult)
			{
				info.CommRef = Guid.NewGuid().ToString();
				lock (m_Connections) m_Connections[info.CommRef] = info;
				bResult = Handle_OnConnectResponse(CommModule.ConnectRequest(), info);
			}
			return bResult;
		}

		public bool TransactionRequest(string invokeId, string fieldbusFrame)
		{
			return HandleIFdtCommunication_TransactionRequest(invokeId, fieldbusFrame);
		}

		public bool DisconnectRequest(string invokeId, string communicationReference)
		{
			BaseConnectInfo info = GetCommInfo(communicationReference);
			bool bResult = info != null && CommModule.DisconnectRequest();
			if (info != null)
			{
				lock (m_Connections) m_Connections.Remove(communicationReference);
				info.CallBack.OnDisconnectResponse(invokeId, m_Converter.ConvertDisconnectResponse(bResult, info));
			}
			return bResult;
		}

		public bool ValidateAddChild(string childsystemTag)
		{
			return HandleIFdtChannelSubTopology_ValidateAddChild(childsystemTag);
		}

		/// <summary>Answers the child with the converter's connect response.</summary>
		protected virtual bool Handle_OnConnectResponse(bool bResult, BaseConnectInfo CInfo)
		{
			if (!bResult)
				lock (m_Connections) m_Connections.Remove(CInfo.CommRef);
			CInfo.CallBack.OnConnectResponse(CInfo.InvokeId, m_Converter.ConvertConnectResponse(bResult, CInfo));
			return true;
		}

		protected virtual bool HandleIFdtCommunication_TransactionRequest(string invokeId, string fieldbusFrame) { return false; }

		protected virtual bool HandleIFdtChannelSubTopology_ValidateAddChild(string childsystemTag) { return true; }

		protected BaseConnectInfo GetCommInfo(string commRef)
		{
			BaseConnectInfo info = null;
			lock (m_Connections) m_Connections.TryGetValue(commRef ?? "", out info);
			return info;
		}

		protected IFdtCommunicationEvents GetCommCallback(string commRef)
		{
			BaseConnectInfo info = GetCommInfo(commRef);
			return info != null ? info.CallBack : null;
		}

		public void Dispose() { Dispose(true); }

		protected virtual void Dispose(bool Disposing) { }
	}
}

namespace SELBERO.DTM.CommunicationBase
{
	using CWGenericBase;

	/// <summary>A DTM with channels for child DTMs.</summary>
	public abstract class CWCommDTM : CWBaseDTM { }

	/// <summary>A communication module that reaches its hardware directly.</summary>
	public abstract class CWBaseCommunicationComm : CWBaseComm
	{
		protected CWBaseCommunicationComm(bool bFlag) { }
	}
}
