/*
 * Opens the DTM's windows through the example frame's Program helpers and drives their controls as
 * a user would, checking what reaches the fixture's business object and frame. Each GUI test runs
 * on an STA thread of its own through OnUiThread. Controls are found by type and name with a
 * depth-first search, and WaitUi pumps messages until updates made elsewhere show up. The monitor,
 * configuration and about windows are reached through function ids 200, 100 and 300.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CWBaseDefinitions;
using SELBERO.DTM.UCPROG1;
using UCPROG1Frame;
using Xunit;

namespace UCPROG1Tests
{
	/// <summary>The GUIs as the frame opens them: by the ProgId of their function, handed the DTM.</summary>
	public class GuiTests
	{
		/// <summary>Opens the window of a function as the example frame does and shows it.</summary>
		private static Form Open(DtmFixture f, int functionId)
		{
			string name;
			// WindowType maps the function id to a window type and gives its display name through
			// the out parameter; the assertion fails for an id that has no window type.
			Type type = Program.WindowType(f.Dtm, functionId, out name);
			Assert.NotNull(type);
			Form form = Program.ShowWindow(type, name, f.Dtm);
			// Pumps pending messages once, so the shown form has handled its first events before
			// the test inspects it.
			Application.DoEvents();
			return form;
		}

		private static T Find<T>(Control root, string name = null) where T : Control
		{
			// Each child is tested and, if it does not match, searched before its next sibling, so
			// the first match in depth-first order wins. With name null, any control of type T
			// matches.
			foreach (Control c in root.Controls)
			{
				T found = c is T && (name == null || c.Name == name) ? (T)c : Find<T>(c, name);
				if (found != null)
					return found;
			}
			return null;
		}

		private static void WaitUi(Func<bool> condition)
		{
			// Polls up to 200 times with 20 ms pauses, about four seconds, pumping messages each
			// round; the final Assert fails if the condition still does not hold.
			for (int i = 0; i < 200 && !condition(); i++)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			Assert.True(condition());
		}

		/// <summary>
		/// Combo items as their ToString display texts.
		/// </summary>
		private static string[] Items(ComboBox combo) { return combo.Items.Cast<object>().Select(o => o.ToString()).ToArray(); }

		/// <summary>Runs a test on a UI thread of its own, as the frame shows its windows.</summary>
		private static void OnUiThread(Action test)
		{
			Exception error = null;
			// Exceptions are caught on the worker thread and rethrown on the test thread, because
			// an exception escaping a thread of its own would end the process instead of failing
			// the test.
			Thread thread = new Thread(() => { try { test(); } catch (Exception e) { error = e; } });
			// Windows Forms controls need a single-threaded apartment, and it must be set before
			// Start.
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			// The wrapper keeps the original exception and its stack as InnerException.
			if (error != null)
				throw new Exception(error.Message, error);
		}

		[Fact]
		public void MonitorListsEachLogLineAsItHappensAndClearEmptiesIt()
		{
			OnUiThread(() =>
			{
				using (DtmFixture f = new DtmFixture("A1:1.0"))
				using (Form form = Open(f, 200))
				{
					ListBox log = Find<ListBox>(form, "lstLog");
					Button clear = Find<Button>(form, "btMonitorClear");
					Assert.Equal("Clear", clear.Text);
					Assert.Empty(log.Items);
					// The log lines are written off the UI thread, and WaitUi then pumps messages
					// until both have arrived in the list.
					Task.Run(() =>
					{
						f.Bo.GetObject(DATASET.DATASET_DEFAULT, (int)VAR.VarLog).Value = "-Write: NOP";
						f.Bo.GetObject(DATASET.DATASET_DEFAULT, (int)VAR.VarLog).Value = "|Read: OK";
					}).Wait();
					WaitUi(() => log.Items.Count == 2);
					// The newest line comes first: the second value written sits at index 0.
					Assert.Equal(new object[] { "|Read: OK", "-Write: NOP" }, log.Items.Cast<object>().ToArray());
					// Clear empties the list at once, without any waiting.
					clear.PerformClick();
					Assert.Empty(log.Items);
				}
			});
		}

		[Fact]
		public void ConfigurationShowsTreeOverviewWithEditableTagAndPortCombo()
		{
			OnUiThread(() =>
			{
				using (DtmFixture f = new DtmFixture("A1:1.0;B2:2.0"))
				using (Form form = Open(f, 100))
				{
					TreeView tree = Find<TreeView>(form);
					Assert.Equal(new[] { "Overview", "Configuration", "About" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));

					Control overview = Find<Control>(form, "ctrlDisplayDeviceInfo");
					Assert.True(overview.Visible);
					Assert.Equal("DORDEVEL+QUADALIO GmbH", Find<TextBox>(overview, "txtVendor").Text);
					Assert.Equal("UC-PROG1-USB", Find<TextBox>(overview, "txtDeviceType").Text);
					Assert.Equal("USB programming adapter", Find<TextBox>(overview, "txtDeviceFunctions").Text);
					Assert.Equal("0000000", Find<TextBox>(overview, "txtOrderNumber").Text);
					Assert.Equal("Tag", Find<Label>(overview, "lblCTag").Text);
					TextBox tag = Find<TextBox>(overview, "txtTag");
					Assert.False(tag.ReadOnly);
					// Editing the tag text writes VarTag immediately and passes the tag on to the
					// frame's parameters.
					tag.Text = "Adapter 7";
					Assert.Equal("Adapter 7", f.Value(VAR.VarTag));
					Assert.Contains("VarTag=Adapter 7", f.Frame.Parameters);

					// Selecting the second tree node swaps the visible page: the configuration is
					// shown and the overview hidden.
					tree.SelectedNode = tree.Nodes[1];
					Control config = Find<Control>(form, "ctrlDisplayConfiguration");
					Assert.True(config.Visible);
					Assert.False(overview.Visible);
					Assert.Equal("Physical layer", Find<Label>(config, "lblHeadlinePhysicalLayer").Text);
					Assert.Equal("USB HID", Find<Label>(config, "lblLogic").Text);
					Assert.Equal("Scan for USB ports", Find<Button>(config, "btRefreshPorts").Text);
					// The combo shows the display halves of the port list: the first-port entry
					// plus one entry per simulated adapter.
					Assert.Equal(new[] { "use first available port", "A1 (1.0)", "B2 (2.0)" }, Items(Find<ComboBox>(config, "cmbSerialPort")));
				}
			});
		}

		[Fact]
		public void ChoosingAPortSetsVarSerialPortAndRefreshRescans()
		{
			OnUiThread(() =>
			{
				using (DtmFixture f = new DtmFixture("A1:1.0;B2:2.0"))
				using (Form form = Open(f, 100))
				{
					TreeView tree = Find<TreeView>(form);
					tree.SelectedNode = tree.Nodes[1];
					ComboBox ports = Find<ComboBox>(form, "cmbSerialPort");
					Assert.Equal(0, ports.SelectedIndex);
					// Selecting by display text stores only the value half, B2, in VarSerialPort.
					ports.SelectedIndex = Items(ports).ToList().IndexOf("B2 (2.0)");
					Assert.Equal("B2", f.Value(VAR.VarSerialPort));

					Environment.SetEnvironmentVariable("UCPROG1_SIM_DEVICES", "B2:2.0;C3:3.1");
					// Refresh rescans with the new adapter set, and the test waits for C3 to
					// appear rather than checking at once. A1 is dropped, C3 is added and the
					// chosen B2 stays selected.
					Find<Button>(form, "btRefreshPorts").PerformClick();
					WaitUi(() => Items(ports).Contains("C3 (3.1)"));
					Assert.Equal(new[] { "use first available port", "B2 (2.0)", "C3 (3.1)" }, Items(ports));
					Assert.Equal("B2 (2.0)", ports.Text);
				}
			});
		}

		[Fact]
		public void PortAndTagAreStoredRestoredAndResetToDefaults()
		{
			Hashtable stored;
			using (DtmFixture f = new DtmFixture("A1"))
			{
				// Values are written and saved in a plain fixture off the UI thread; only the
				// Hashtable carries them into the second fixture.
				f.Bo.WriteGUIValue(DATASET.DATASET_DEFAULT, (int)VAR.VarSerialPort, "A1");
				f.Bo.WriteGUIValue(DATASET.DATASET_DEFAULT, (int)VAR.VarTag, "T1");
				stored = f.Bo.SavePersistentData();
			}
			OnUiThread(() =>
			{
				using (DtmFixture f = new DtmFixture("A1"))
				{
					f.Bo.LoadPersistentData(stored);
					Assert.Equal(new[] { "A1", "T1" }, new[] { f.Value(VAR.VarSerialPort), f.Value(VAR.VarTag) });
					using (Form form = Open(f, 100))
					{
						// Every control in the first FlowLayoutPanel is cast to Button, and Single
						// requires exactly one of them to be labelled Default.
						Find<FlowLayoutPanel>(form).Controls.Cast<Button>().Single(b => b.Text == "Default").PerformClick();
						// Defaults are empty strings for both. The controls catch up afterwards,
						// so WaitUi waits until the port combo is back on its first entry.
						Assert.Equal(new[] { "", "" }, new[] { f.Value(VAR.VarSerialPort), f.Value(VAR.VarTag) });
						WaitUi(() => Find<TextBox>(form, "txtTag").Text == "" && Find<ComboBox>(form, "cmbSerialPort").Text == "use first available port");
					}
				}
			});
		}

		[Fact]
		public void AboutShowsDtmNameVersionAndDate()
		{
			OnUiThread(() =>
			{
				using (DtmFixture f = new DtmFixture(""))
				using (Form form = Open(f, 300))
				{
					string[] texts = AllLabels(Find<Control>(form, "ctrlDisplayAbout"));
					Assert.Contains("UC-PROG1-USB", texts);
					Assert.Contains("1.4.0.7", texts);
					// The expected date uses the current culture's short date format.
					Assert.Contains(new DateTime(2016, 4, 26).ToShortDateString(), texts);
				}
			});
		}

		private static string[] AllLabels(Control root)
		{
			// Collects the texts of visible labels at every depth, each parent before its
			// children; hidden labels are skipped.
			return root.Controls.Cast<Control>().SelectMany(c => (c is Label && c.Visible ? new[] { c.Text } : new string[0]).Concat(AllLabels(c))).ToArray();
		}
	}
}
