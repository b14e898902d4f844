// Stand-in for the maker's UI base controls (SELBERO.BaseUI, SELBERO.PF.BaseUi, SDKTYPELIBLib), not the real library.
// Written from this project's callers: WinForms subclasses with the members the UI code uses, bound by
// VariableName to the DTM's business object once the frame calls FDTBaseContainerControl.Init.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using CWBaseDefinitions;
using CWGenericBase;
using SELBERO.DTM.BusinessObject;
using SELBERO.BaseUI;

namespace SDKTYPELIBLib
{
	public enum enumSDKAccessType { enumSDKAccessTypeReadWrite }
}

namespace SELBERO.BaseUI
{
	public enum enumWriteValueMode { Standard, onlyIfValueChanged, WriteAllToDeviceAndToBaseData }
	public enum enumSDKLabelUsage { enumSDKLabelUsageLocalText }
	public delegate void DelegateOnChanged(object sender);

	/// <summary>A control that takes its texts and values from the business object.</summary>
	internal interface IBindable { void Bind(BaseBo bo); }

	/// <summary>Variable access by name (default dataset) and change watching on the control's thread.</summary>
	internal static class Binder
	{
		private static readonly ConditionalWeakTable<Control, List<Action>> s_Unwatch = new ConditionalWeakTable<Control, List<Action>>();

		private static int Id(BaseBo bo, string name) { return bo != null && !string.IsNullOrEmpty(name) ? bo.GetVariableId(name) : -1; }

		internal static CWGenericDataType Var(BaseBo bo, string name)
		{
			int id = Id(bo, name);
			return id < 0 ? null : bo.GetObject(DATASET.DATASET_DEFAULT, id);
		}

		/// <summary>The label text of a name; def when there is none.</summary>
		internal static string Label(BaseBo bo, string name, string def)
		{
			return bo == null || string.IsNullOrEmpty(name) ? def : bo.GetLangString(name, def);
		}

		/// <summary>Writes a value as the GUI does; false when there is no such variable.</summary>
		internal static bool Write(BaseBo bo, string name, object value)
		{
			int id = Id(bo, name);
			if (id >= 0)
				bo.WriteGUIValue(DATASET.DATASET_DEFAULT, id, value);
			return id >= 0;
		}

		internal static string Str(object value) { return Convert.ToString(value, CultureInfo.InvariantCulture) ?? ""; }

		/// <summary>Binds every control below root, at any depth.</summary>
		internal static void BindAll(Control root, BaseBo bo)
		{
			foreach (Control c in root.Controls)
			{
				IBindable b = c as IBindable;
				if (b != null)
					b.Bind(bo);
				BindAll(c, bo);
			}
		}

		/// <summary>Shows the current value now and each new value (as it was set) later, until owner is disposed or rebound.</summary>
		internal static void Watch(Control owner, CWGenericDataType obj, Action<object> update, bool now = true)
		{
			if (obj == null)
				return;
			ObjectChanged handler = o => { object v = o.Value; OnUi(owner, () => update(v)); };
			obj.ValueChanged += handler;
			List<Action> list;
			if (!s_Unwatch.TryGetValue(owner, out list))
			{
				list = s_Unwatch.GetOrCreateValue(owner);
				owner.Disposed += (s, e) => Unwatch(owner);
			}
			lock (list)
				list.Add(() => obj.ValueChanged -= handler);
			if (now)
				update(obj.Value);
		}

		internal static void Unwatch(Control owner)
		{
			List<Action> list;
			if (!s_Unwatch.TryGetValue(owner, out list))
				return;
			lock (list)
			{
				foreach (Action a in list)
					a();
				list.Clear();
			}
		}

		/// <summary>Runs a on the thread of the nearest control that has a handle; directly when none has one.</summary>
		internal static void OnUi(Control c, Action a)
		{
			if (c.IsDisposed)
				return;
			Control t = c;
			while (t != null && !t.IsHandleCreated)
				t = t.Parent;
			if (t == null || !t.InvokeRequired)
				a();
			else
			{
				try { t.BeginInvoke((MethodInvoker)delegate { if (!c.IsDisposed) a(); }); }
				catch (InvalidOperationException) { } // the handle went away meanwhile
			}
		}
	}
}

namespace SELBERO.BaseUI.GenericControl
{
	public enum enumSDKShowEnumItems { OnlyEnumValuesContText }

	/// <summary>Shows the label text of its variable name; keeps its Text when there is none.</summary>
	public class BaseLabel : Label, IBindable
	{
		public string VariableName { get; set; }
		public enumWriteValueMode WriteValueMode { get; set; }

		void IBindable.Bind(BaseBo bo) { Text = Binder.Label(bo, VariableName, Text); }
	}

	/// <summary>Shows its variable; an edit is written back and reported by OnChanged.</summary>
	public class BaseTextBox : TextBox, IBindable
	{
		private BaseBo m_Bo;
		private bool m_Setting;

		public event DelegateOnChanged OnChanged;
		public string VariableName { get; set; }
		public bool ShowToBeWrittenState { get; set; }

		void IBindable.Bind(BaseBo bo)
		{
			Binder.Unwatch(this);
			m_Bo = bo;
			Binder.Watch(this, Binder.Var(bo, VariableName), v => SetText(Binder.Str(v)));
		}

		private void SetText(string text)
		{
			if (Text == text)
				return;
			m_Setting = true;
			try { Text = text; } finally { m_Setting = false; }
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			if (!m_Setting && Binder.Write(m_Bo, VariableName, Text) && OnChanged != null)
				OnChanged(this);
		}
	}

	/// <summary>
	/// Lists the "key=text|key=text|" entries of ItemVariable by text, selects the entry whose key is
	/// the value of VariableName and writes the key of the entry the user picks.
	/// </summary>
	public class BaseComboBoxEnhanced : ComboBox, IBindable
	{
		private BaseBo m_Bo;
		private CWGenericDataType m_Value;
		private bool m_Setting;

		private class Entry { public string Key, Text; public override string ToString() { return Text; } }

		public event DelegateOnChanged OnChanged;
		public string VariableName { get; set; }
		public string ItemVariable { get; set; }
		public Color ReadOnlyBackColor { get; set; }
		public string Scope { get; set; }
		public enumSDKShowEnumItems ShowEnumItems { get; set; }

		void IBindable.Bind(BaseBo bo)
		{
			Binder.Unwatch(this);
			m_Bo = bo;
			m_Value = Binder.Var(bo, VariableName);
			Binder.Watch(this, Binder.Var(bo, ItemVariable), v => Rebuild(Binder.Str(v)));
			Binder.Watch(this, m_Value, v => Select(Binder.Str(v)), false);
		}

		private void Rebuild(string items)
		{
			m_Setting = true;
			try
			{
				BeginUpdate();
				Items.Clear();
				foreach (string part in items.Split('|'))
				{
					if (part.Length == 0)
						continue;
					int index = part.IndexOf('=');
					Items.Add(index < 0 ? new Entry { Key = part, Text = part } : new Entry { Key = part.Substring(0, index), Text = part.Substring(index + 1) });
				}
				EndUpdate();
			}
			finally { m_Setting = false; }
			Select(m_Value != null ? m_Value.String : "");
		}

		private void Select(string key)
		{
			int found = -1;
			for (int i = 0; i < Items.Count && found < 0; i++)
				if (((Entry)Items[i]).Key == key)
					found = i;
			if (SelectedIndex == found)
				return;
			m_Setting = true;
			try { SelectedIndex = found; } finally { m_Setting = false; }
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			Entry entry = SelectedItem as Entry;
			if (!m_Setting && entry != null && Binder.Write(m_Bo, VariableName, entry.Key) && OnChanged != null)
				OnChanged(this);
		}
	}

	/// <summary>Shows the label text of its variable name and writes 1 to the variable when clicked.</summary>
	public class BaseButton : Button, IBindable
	{
		private BaseBo m_Bo;

		public string VariableName { get; set; }
		public SDKTYPELIBLib.enumSDKAccessType AccessType { get; set; }
		public enumSDKLabelUsage LabelUsage { get; set; }
		public bool UseValidity { get; set; }
		public bool UseValueColor { get; set; }
		public Color ValueColor { get; set; }
		public Color ReadOnlyColor { get; set; }

		void IBindable.Bind(BaseBo bo) { m_Bo = bo; Text = Binder.Label(bo, VariableName, Text); }

		protected override void OnClick(EventArgs e)
		{
			Binder.Write(m_Bo, VariableName, 1);
			base.OnClick(e);
		}
	}

	/// <summary>Appends each new value of its variable to the list.</summary>
	public class BaseLogListBox : ListBox, IBindable
	{
		public string VariableName { get; set; }
		public SDKTYPELIBLib.enumSDKAccessType AccessType { get; set; }
		public enumSDKLabelUsage LabelUsage { get; set; }
		public bool UseValidity { get; set; }

		void IBindable.Bind(BaseBo bo)
		{
			Binder.Unwatch(this);
			// Newest line first, so it stays in view without a scroll: under Mono a scroll waits for its X expose event, which the DTM's other window threads can take, and the log freezes.
			Binder.Watch(this, Binder.Var(bo, VariableName), v => Items.Insert(0, v ?? ""), false);
		}
	}
}

namespace SELBERO.BaseUI.Container
{
	/// <summary>A GUI the frame shows; Init hands it the DTM and binds every control in it.</summary>
	public class FDTBaseContainerControl : UserControl
	{
		private string m_WriteMenu = "";

		public FDTBaseContainerControl() { }
		public void SetWriteMenu(string menu) { m_WriteMenu = menu ?? ""; }

		/// <summary>Called by the frame after it created the control.</summary>
		public void Init(CWBaseDTM dtm)
		{
			BaseBo bo = dtm != null ? dtm.BOModule as BaseBo : null;
			if (bo == null)
				return;
			Binder.BindAll(this, bo);
			OnInit(bo);
		}

		internal virtual void OnInit(BaseBo bo) { }
	}

	/// <summary>COM registration of a GUI control under HKCU.</summary>
	public static class FDTGuiContainerControl
	{
		private static string ClsidKey(Type t) { return @"Software\Classes\CLSID\" + t.GUID.ToString("B").ToUpperInvariant(); }

		public static void ComRegisterGui(Type t)
		{
			object[] attrs = t.GetCustomAttributes(typeof(ProgIdAttribute), false);
			string progId = attrs.Length > 0 ? ((ProgIdAttribute)attrs[0]).Value : t.FullName;
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ClsidKey(t)))
			{
				using (RegistryKey sub = key.CreateSubKey("ProgId"))
					sub.SetValue("", progId);
				key.CreateSubKey("Control").Close();
			}
		}

		public static void ComUnregisterGui(Type t) { Registry.CurrentUser.DeleteSubKeyTree(ClsidKey(t), false); }
	}
}

namespace SELBERO.PF.BaseUi.UI.Controls
{
	/// <summary>Device name, description and picture across the top of a window.</summary>
	public class ctrlHeaderControl : UserControl, IBindable
	{
		private readonly Label m_Name = new Label();
		private readonly Label m_Description = new Label();
		private readonly PictureBox m_Logo = new PictureBox();

		public ctrlHeaderControl()
		{
			m_Logo.Dock = DockStyle.Right;
			m_Logo.Width = 120;
			m_Logo.SizeMode = PictureBoxSizeMode.Zoom;
			m_Name.Dock = DockStyle.Top;
			m_Name.Height = 32;
			m_Name.Font = new Font(Font.FontFamily, 14f, FontStyle.Bold);
			m_Name.TextAlign = ContentAlignment.MiddleLeft;
			m_Description.Dock = DockStyle.Fill;
			Controls.AddRange(new Control[] { m_Description, m_Name, m_Logo });
			Size = new Size(400, 80);
			ShowBorder = true;
		}

		public string VariableDeviceName { get; set; }
		public string VariableDeviceDescription { get; set; }
		public string VariableDeviceLogo { get; set; }
		public string VariableSubManufacturerLogo { get; set; }

		public bool ShowBorder
		{
			get { return BorderStyle != BorderStyle.None; }
			set { BorderStyle = value ? BorderStyle.FixedSingle : BorderStyle.None; }
		}

		public void SetDeviceName(string name) { m_Name.Text = name ?? ""; }
		public void SetDeviceDescription(string description) { m_Description.Text = description ?? ""; }

		/// <summary>Shows the picture in file; nothing when the file is missing or no picture.</summary>
		public void SetDeviceLogo(string file)
		{
			Image image = null;
			try
			{
				if (File.Exists(file))
					using (Image source = Image.FromFile(file))
						image = new Bitmap(source);
			}
			catch (Exception) { image = null; }
			Image old = m_Logo.Image;
			m_Logo.Image = image;
			if (old != null)
				old.Dispose();
		}

		void IBindable.Bind(BaseBo bo)
		{
			Binder.Unwatch(this);
			Binder.Watch(this, Binder.Var(bo, VariableDeviceName), v => SetDeviceName(Binder.Str(v)));
			Binder.Watch(this, Binder.Var(bo, VariableDeviceLogo), v => SetDeviceLogo(Binder.Str(v)));
			if (!string.IsNullOrEmpty(VariableDeviceDescription))
				SetDeviceDescription(Binder.Label(bo, VariableDeviceDescription, m_Description.Text));
		}
	}
}

namespace SELBERO.PF.BaseUi.UI.Display
{
	/// <summary>One page of a container, found by its display name; panelTop shows its title when ShowLogo.</summary>
	public class ctrlBaseDisplayControl : UserControl, IBindable
	{
		protected Panel panelTop;
		private readonly Label m_Title = new Label();
		private bool m_ShowLogo;

		public event DelegateOnChanged OnChanged;

		public ctrlBaseDisplayControl(string displayName, bool showLogo)
		{
			panelTop = new Panel { Name = "panelTop", Dock = DockStyle.Top, Height = 36 };
			m_Title.Dock = DockStyle.Fill;
			m_Title.Font = new Font(Font.FontFamily, 14f, FontStyle.Bold);
			m_Title.TextAlign = ContentAlignment.MiddleLeft;
			panelTop.Controls.Add(m_Title);
			Controls.Add(panelTop);
			SetDisplayName(displayName);
			ShowLogo = showLogo;
		}

		internal string DisplayName { get; private set; }
		public Rectangle ClipRectangle { get; set; }

		public bool ShowLogo
		{
			get { return m_ShowLogo; }
			set { m_ShowLogo = value; panelTop.Visible = value; }
		}

		public void SetDisplayName(string name) { DisplayName = name ?? ""; m_Title.Text = DisplayName; }

		protected void OnVarChanged(object sender) { if (OnChanged != null) OnChanged(this); }

		void IBindable.Bind(BaseBo bo)
		{
			m_Title.Text = Binder.Label(bo, DisplayName, DisplayName);
			OnBind(bo);
		}

		internal virtual void OnBind(BaseBo bo) { }
	}

	/// <summary>Rows of label and value: device, version and build date.</summary>
	public class ctrlDisplayAbout : ctrlBaseDisplayControl
	{
		private readonly Label[] m_Captions = new Label[3];
		private readonly Label[] m_Values = new Label[3];

		public ctrlDisplayAbout() : base("", true)
		{
			Panel rows = new Panel { Dock = DockStyle.Fill };
			for (int i = 0; i < 3; i++)
			{
				m_Captions[i] = new Label { Location = new Point(8, 16 + i * 28), Size = new Size(160, 20), TextAlign = ContentAlignment.MiddleRight };
				m_Values[i] = new Label { Location = new Point(176, 16 + i * 28), Size = new Size(280, 20), TextAlign = ContentAlignment.MiddleLeft };
				rows.Controls.Add(m_Captions[i]);
				rows.Controls.Add(m_Values[i]);
			}
			Controls.Add(rows);
			rows.BringToFront();
		}

		public string VariableLabelDevice { get; set; }
		public string VariableDevice { get; set; }
		public string VariableVersion { get; set; }
		public string VariableBuildDate { get; set; }

		internal override void OnBind(BaseBo bo)
		{
			Binder.Unwatch(this);
			string[] captions = { VariableLabelDevice, VariableVersion, VariableBuildDate };
			string[] values = { VariableDevice, VariableVersion, VariableBuildDate };
			for (int i = 0; i < 3; i++)
			{
				Label value = m_Values[i];
				m_Captions[i].Text = Binder.Label(bo, captions[i], captions[i] ?? "");
				value.Text = "";
				Binder.Watch(this, Binder.Var(bo, values[i]), v => value.Text = Binder.Str(v));
			}
		}
	}
}

namespace SELBERO.PF.BaseUi.UI.Container
{
	using SELBERO.BaseUI.Container;
	using SELBERO.BaseUI.GenericControl;
	using SELBERO.PF.BaseUi.UI.Controls;
	using SELBERO.PF.BaseUi.UI.Display;

	/// <summary>Header on top, buttons at the bottom, a tree of pages on the left and the selected page in pnlMain.</summary>
	public class ctrlBaseContainerWithTree : FDTBaseContainerControl
	{
		protected Panel pnlMain;
		private readonly ctrlHeaderControl m_Header = new ctrlHeaderControl();
		private readonly TreeView m_Tree = new TreeView();
		private readonly FlowLayoutPanel m_Buttons = new FlowLayoutPanel();
		private readonly BaseButton[] m_ButtonList = new BaseButton[4];
		private BaseBo m_Bo;

		public ctrlBaseContainerWithTree(string name)
		{
			pnlMain = new Panel { Name = "pnlMain", Dock = DockStyle.Fill };
			m_Header.Dock = DockStyle.Top;
			m_Tree.Dock = DockStyle.Left;
			m_Tree.Width = 160;
			m_Tree.HideSelection = false;
			m_Tree.Visible = false; // shown once there are tree items
			m_Tree.AfterSelect += (s, e) => ShowDisplay(e.Node.Tag as string);
			m_Buttons.Dock = DockStyle.Bottom;
			m_Buttons.Height = 36;
			m_Buttons.FlowDirection = FlowDirection.RightToLeft;
			for (int i = 0; i < m_ButtonList.Length; i++)
			{
				m_ButtonList[i] = new BaseButton { Size = new Size(92, 24), Visible = false };
				m_Buttons.Controls.Add(m_ButtonList[i]);
			}
			m_ButtonList[0].Click += (s, e) => { Form form = FindForm(); if (form != null) form.Close(); };
			m_ButtonList[1].Click += (s, e) => Binder.Write(m_Bo, "VarResetDtmToDefaults", 1); // the DTM's own reset
			Controls.AddRange(new Control[] { pnlMain, m_Tree, m_Buttons, m_Header });
		}

		public enumWriteValueMode DefaultWriteValueMode { get; set; }

		public void AddTreeItem(string name, int level)
		{
			TreeNodeCollection nodes = m_Tree.Nodes;
			for (int i = 0; i < level && nodes.Count > 0; i++)
				nodes = nodes[nodes.Count - 1].Nodes;
			nodes.Add(new TreeNode(name) { Tag = name });
			m_Tree.Visible = true;
		}

		public void SetHeaderVariables(string nameVar, string descriptionLabel, string pictureVar)
		{
			m_Header.VariableDeviceName = nameVar;
			m_Header.VariableDeviceDescription = descriptionLabel;
			m_Header.VariableDeviceLogo = pictureVar;
		}

		/// <summary>Close, apply, discard and default buttons; an empty name leaves the button out.</summary>
		public void SetButttonVariables(string close, string apply, string discard, string deflt)
		{
			string[] names = { close, deflt, discard, apply };
			for (int i = 0; i < names.Length; i++)
			{
				m_ButtonList[i].VariableName = names[i];
				m_ButtonList[i].Text = names[i] ?? "";
				m_ButtonList[i].Visible = !string.IsNullOrEmpty(names[i]);
			}
		}

		/// <summary>A page reported a change; its values are already written as they were edited.</summary>
		protected void OnDisplayChanged(object sender) { }

		internal override void OnInit(BaseBo bo)
		{
			m_Bo = bo;
			SetNodeTexts(m_Tree.Nodes, bo);
			if (m_Tree.Nodes.Count > 0)
			{
				m_Tree.SelectedNode = m_Tree.Nodes[0];
				ShowDisplay(m_Tree.Nodes[0].Tag as string);
			}
		}

		private static void SetNodeTexts(TreeNodeCollection nodes, BaseBo bo)
		{
			foreach (TreeNode node in nodes)
			{
				node.Text = Binder.Label(bo, node.Tag as string, node.Text);
				SetNodeTexts(node.Nodes, bo);
			}
		}

		private void ShowDisplay(string name)
		{
			foreach (Control c in pnlMain.Controls)
			{
				ctrlBaseDisplayControl display = c as ctrlBaseDisplayControl;
				if (display != null)
					display.Visible = display.DisplayName == name;
			}
		}
	}
}
