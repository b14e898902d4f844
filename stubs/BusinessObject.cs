// Stand-in for the DTM framework's business object layer (SELBERO.DTM.BusinessObject,
// SELBERO.DTM.DeviceDescription, SELBERO.DTM.Printing): variables with defaults, labels, device
// description, persistence and print menus, read from the DTM's data folder. Not the real framework.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using CWBaseDefinitions;
using CWGenericBase;
using SELBERO.DTM.DeviceDescription;
using SELBERO.DTM.Printing;

namespace SELBERO.DTM.BusinessObject
{
	public enum PERSISTENT { NONE, ALWAYS, STORE_AND_AUTORESTORE }

	public enum enumReadOnlyHandling { NONE, READONLY_USER }

	/// <summary>
	/// Variables are added with their defaults to the default, work and online datasets; their
	/// names come from GetVariableName.
	/// </summary>
	public class BaseBo : CWBaseBusinessObject
	{
		private static readonly DATASET[] CDATASETS = { DATASET.DATASET_DEFAULT, DATASET.DATASET_WORK, DATASET.ONLINE };
		private Dictionary<string, int> m_Ids = new Dictionary<string, int>();
		private Dictionary<int, PERSISTENT> m_Persistent = new Dictionary<int, PERSISTENT>();
		private List<PrintRootMenu> m_PrintMenus = new List<PrintRootMenu>();

		public BaseBo(string datapath)
		{
			Resource = new PacResource(datapath);
			DeviceDescriptorList = new DeviceDescriptorList(datapath);
		}

		public PacResource Resource { get; private set; }
		public DeviceDescriptorList DeviceDescriptorList { get; private set; }
		public DeviceDescriptor DeviceDescriptor { get; private set; }

		internal override bool InitializeDataset(string deviceType)
		{
			DeviceDescriptor = DeviceDescriptorList.GetDescriptor(deviceType);
			if (DeviceDescriptor == null)
				return false;
			base.InitializeDataset(deviceType);
			OnInitializeDataset(DeviceDescriptor);
			return true;
		}

		protected virtual void OnInitializeDataset(DeviceDescriptor devdesc) { }

		protected virtual string GetVariableName(int var) { return var.ToString(); }

		/// <summary>The id of a variable name, -1 for a name that was never added.</summary>
		public int GetVariableId(string name)
		{
			int id;
			return name != null && m_Ids.TryGetValue(name, out id) ? id : -1;
		}

		protected void AddObjectInt(int id, object value, string unit = "", PERSISTENT persistent = PERSISTENT.NONE, int maxLength = -1,
			bool bFlag = true, ObjectChanged onChanged = null, enumReadOnlyHandling readOnlyHandling = enumReadOnlyHandling.NONE,
			bool bFlag2 = false, bool bFlag3 = false)
		{
			string name = GetVariableName(id);
			m_Ids[name] = id;
			m_Persistent[id] = persistent;
			foreach (DATASET dataset in CDATASETS)
				AddObject((int)dataset, id, name, value);
			if (onChanged != null)
				GetObject(DATASET.DATASET_DEFAULT, id).ValueChanged += onChanged;
		}

		public string GetLangString(string id, string def)
		{
			return Resource.GetLabel(id, def);
		}

		public void ErrorMessage(string labelId, string param)
		{
			SELBERO.DTM.General.ToolFunctions.ShowErrorMessage(DTMModule, labelId, param);
		}

		/// <summary>A value written by the GUI; it stays to be written until a reply resets it.</summary>
		public virtual bool WriteGUIValue(DATASET enDataSet, int ObjectId, object Value)
		{
			CWGenericDataType obj = GetObject(enDataSet, ObjectId);
			if (obj != null)
			{
				obj.ToBeWritten = true;
				obj.Value = Value;
			}
			return obj != null;
		}

		public void ResetBoValueToBeWrittenState(int id)
		{
			foreach (DATASET dataset in CDATASETS)
			{
				CWGenericDataType obj = GetObject(dataset, id);
				if (obj != null)
					obj.ToBeWritten = false;
			}
		}

		/// <summary>Restores the stored user values to their defaults.</summary>
		protected void ResetAllValuesToDefault(string msgId)
		{
			foreach (CWGenericDataType obj in StoredObjects())
				obj.Value = obj.Default;
		}

		/// <summary>Restores the STORE_AND_AUTORESTORE variables that the dictionary names.</summary>
		public virtual void LoadPersistentData(Hashtable dict)
		{
			foreach (CWGenericDataType obj in StoredObjects())
			{
				if (dict.ContainsKey(obj.Name))
					obj.Value = dict[obj.Name];
			}
		}

		public Hashtable SavePersistentData()
		{
			Hashtable dict = new Hashtable();
			foreach (CWGenericDataType obj in StoredObjects())
				dict[obj.Name] = obj.String;
			return dict;
		}

		private List<CWGenericDataType> StoredObjects()
		{
			List<CWGenericDataType> list = new List<CWGenericDataType>();
			foreach (CWGenericDataType obj in GetObjects(DATASET.DATASET_DEFAULT))
			{
				PERSISTENT p;
				if (m_Persistent.TryGetValue(obj.Id, out p) && p == PERSISTENT.STORE_AND_AUTORESTORE)
					list.Add(obj);
			}
			return list;
		}

		/// <summary>Tells the frame that the tag has changed.</summary>
		protected void OnTagChanged(CWGenericDataType obj)
		{
			if (DTMModule != null)
				DTMModule.Events.OnParameterChanged(obj.Name, obj.String);
		}

		protected void AddPrintMenu(PrintRootMenu menu) { m_PrintMenus.Add(menu); }

		public PrintRootMenu GetPrintMenu(string name)
		{
			return m_PrintMenus.Find(m => m.Name == name);
		}
	}
}

namespace SELBERO.DTM.DeviceDescription
{
	/// <summary>One device type of DeviceDescription.xml; file names are resolved in the data folder.</summary>
	public class DeviceDescriptor
	{
		internal DeviceDescriptor(XElement e, string datapath)
		{
			DeviceName = (string)e.Attribute("name") ?? "";
			DevicePartnumber = (string)e.Attribute("partnumber") ?? "";
			DevicePicture = Path.Combine(datapath, (string)e.Attribute("picture") ?? "");
			HelpFilename = Path.Combine(datapath, (string)e.Attribute("helpfile") ?? "");
			DefHelpFilename = Path.Combine(datapath, (string)e.Attribute("defaulthelpfile") ?? "");
		}

		public string DeviceName { get; private set; }
		public string DevicePicture { get; private set; }
		public string DevicePartnumber { get; private set; }
		public string HelpFilename { get; private set; }
		public string DefHelpFilename { get; private set; }
	}

	public class DeviceDescriptorList
	{
		private List<DeviceDescriptor> m_List = new List<DeviceDescriptor>();

		public DeviceDescriptorList(string datapath)
		{
			string file = Path.Combine(datapath, "DeviceDescription.xml");
			if (File.Exists(file))
			{
				foreach (XElement e in XDocument.Load(file).Root.Elements("Device"))
					m_List.Add(new DeviceDescriptor(e, datapath));
			}
		}

		public string[] GetDeviceNameList()
		{
			return m_List.ConvertAll(d => d.DeviceName).ToArray();
		}

		public DeviceDescriptor GetDescriptor(string name)
		{
			return m_List.Find(d => d.DeviceName == name);
		}
	}
}

namespace SELBERO.DTM.Printing
{
	using SELBERO.DTM.BusinessObject;

	public class PrintMenu
	{
		private List<PrintMenu> m_SubNodes = new List<PrintMenu>();

		public PrintMenu(CWTracer tracer, string name) { Name = name; }

		public string Name { get; private set; }

		public void AddSubNode(PrintMenu node) { m_SubNodes.Add(node); }

		internal virtual XElement ToXml(BaseBo bo)
		{
			XElement e = new XElement("Menu", new XAttribute("name", Name), new XAttribute("label", bo.GetLangString(Name, Name)));
			foreach (PrintMenu node in m_SubNodes)
				e.Add(node.ToXml(bo));
			return e;
		}
	}

	public class PrintRootMenu : PrintMenu
	{
		public PrintRootMenu(CWTracer tracer, string name) : base(tracer, name) { }

		/// <summary>The menu tree with each variable's label and value.</summary>
		public string GetPrintXml(CWBaseDTM dtm)
		{
			return new XElement("FDT", ToXml((BaseBo)dtm.BOModule)).ToString();
		}
	}

	public class PrintVariable : PrintMenu
	{
		public PrintVariable(CWTracer tracer, string name) : base(tracer, name) { }

		internal override XElement ToXml(BaseBo bo)
		{
			CWGenericDataType obj = bo.GetObject(DATASET.DATASET_DEFAULT, bo.GetVariableId(Name));
			return new XElement("Variable", new XAttribute("name", Name), new XAttribute("label", bo.GetLangString(Name, Name)),
				new XAttribute("value", obj != null ? obj.String : ""));
		}
	}
}
