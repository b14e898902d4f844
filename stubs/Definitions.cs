// Stand-in for the DTM framework's definitions (CWBaseDefinitions): the enums and the catalog and
// function descriptions that this project names, written from its callers. Not the real framework.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace CWBaseDefinitions
{
	public enum DATASET { DATASET_DEFAULT = 0, DATASET_WORK = 1, ONLINE = 2, DTMINFO = 3 }
	public enum DTMINFOINDEXES { COMPORT = 1 }
	public enum OBJECT_STATUS { STATUS_NONE, STATUS_DTM_SET }
	public enum HANDLING { READWRITE, READONLY }
	public enum FDT_STATE { STATE_CLOSED, STATE_CONNECTING, STATE_CHECKING, STATE_CONNECTED, STATE_DISCONNECTING }
	public enum TBLOCK_STATE { TBLOCK_STATE_START, TBLOCK_STATE_END, TBLOCK_STATE_ERROR, TBLOCK_STATE_TIMEOUT }
	public enum EXPORT { Standard, NoTypicalFile }
	public enum DTMACCESS { HARDWARE, DI }
	public enum COMMTYPE { UNKNOWN, Communication }
	public enum LANGUAGE_ID { English = 0x409, German = 0x407, LI_ENGLISH = English, LI_GERMAN = German }
	public enum APPLIDS { FUNCDESC_ID_CONFIGURATION }
	public enum STATUS { NOT_DEFINED }
	[Flags]
	public enum FEATURE { NONE = 0, DEVICE_SETTING = 1, ADJUSTMENTS = 2 }
	public enum COMMUNICATION_ERROR
	{
		NONE, USER_ABORT, COMM_ERROR_Abort, COMM_ERROR_Busy, COMM_ERROR_DtmSpecific, COMM_ERROR_InvalidCommunicationReference,
		COMM_ERROR_NoConnection, COMM_ERROR_NoParallelServices, COMM_ERROR_NoPendingRequest, COMM_ERROR_Timeout, COMM_ERROR_UnknownError
	}

	/// <summary>One device type of the catalog, written as an element of the information document.</summary>
	public class DeviceTypeInfo
	{
		private XElement m_Element;

		public DeviceTypeInfo(string name, string vendor, string s1, string s2, string s3, DTMACCESS access, string version, DateTime date)
		{
			m_Element = new XElement("DeviceType", new XAttribute("name", name), new XAttribute("vendor", vendor),
				new XAttribute("access", access), new XAttribute("version", version), new XAttribute("date", date.ToString("yyyy-MM-dd")));
		}

		public void AddBusCategory(string id, string name, COMMTYPE type)
		{
			m_Element.Add(new XElement("BusCategory", new XAttribute("id", id), new XAttribute("name", name), new XAttribute("type", type)));
		}

		public void AddLanguage(LANGUAGE_ID lang)
		{
			m_Element.Add(new XElement("Language", new XAttribute("lcid", ((int)lang).ToString("X"))));
		}

		public void SetIcon(string path)
		{
			m_Element.SetAttributeValue("icon", path);
		}

		public XElement Element { get { return m_Element; } }
	}

	/// <summary>The functions a DTM offers, written as the functions document.</summary>
	public class FunctionInfo
	{
		private XElement m_Element = new XElement("Functions");

		public void AddStandardFunction(APPLIDS appId, string name, string s, int id, STATUS status, FEATURE feature,
			string category, string order, DATASET section, string progId)
		{
			// the standard function's name is the frame's own for its application id
			Add(name != "" ? name : "Configuration", id, feature, progId).SetAttributeValue("applicationId", appId);
		}

		public void AddUserFunction(string name, string s1, string s2, int id, STATUS status, FEATURE feature,
			string category, string order, DATASET section, string progId = "")
		{
			Add(name, id, feature, progId);
		}

		private XElement Add(string name, int id, FEATURE feature, string progId)
		{
			XElement f = new XElement("Function", new XAttribute("id", id), new XAttribute("name", name),
				new XAttribute("feature", feature), new XAttribute("progId", progId));
			m_Element.Add(f);
			return f;
		}

		public string ToXml()
		{
			return new XElement("FDT", m_Element).ToString();
		}
	}
}
