/*
 * Exercises the DTM through the calls a frame makes: information, parameter, documentation and
 * function XML, function invocation, port scanning, communication set and release, and COM
 * registration. Each test builds its own DtmFixture. Results are read back either as XML parsed by
 * DtmFixture.Xml or from variables of the fixture's business object, so the DTM's answers are
 * checked against the data it stores. Port scans take simulated adapters from the
 * UCPROG1_SIM_DEVICES environment variable. The registration test runs the assembly's COM register
 * and unregister functions through reflection and checks the keys under the current user's class
 * root.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using CWBaseDefinitions;
using Microsoft.Win32;
using SELBERO.DTM.UCPROG1;
using Xunit;

namespace UCPROG1Tests
{
	public class DtmTests
	{
		/// <summary>
		/// Frame-side parameter document with one DtmDevice whose fdt:tag is filled in by
		/// string.Format, so the tag text passed in must already be XML-escaped.
		/// </summary>
		private const string CPARAMETERS = "<FDT xmlns=\"x-schema:DTMParameterSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"><DtmDevice fdt:tag=\"{0}\"/></FDT>";

		private static string Attr(XElement e, string name) { return (string)e.Attribute(name); }

		[Fact]
		public void InformationListsTheDeviceTypeWithItsIcon()
		{
			using (DtmFixture f = new DtmFixture(""))
			{
				XElement type = DtmFixture.Xml(f.Dtm.GetInformation()).Descendants("DeviceType").Single();
				// The icon attribute is DtmDataPath joined with the icon file name, so the
				// expected value follows the data directory rather than a fixed path.
				Assert.Equal(new[] { "UC-PROG1-USB", "DORDEVEL+QUADALIO GmbH", "1.4.0", "2016-04-26", f.Dtm.DtmDataPath + @"\UCPROG1.ICO" },
					new[] { "name", "vendor", "version", "date", "icon" }.Select(a => Attr(type, a)));
				Assert.Equal("UC-PROG1", Attr(type.Element("BusCategory"), "name"));
				// Language ids arrive as hexadecimal LCID text, in the order the DTM lists them.
				Assert.Equal(new[] { "409", "407" }, type.Elements("Language").Select(l => Attr(l, "lcid")));
			}
		}

		[Fact]
		public void ParametersAndDocumentationShowTheTagSetByTheFrame()
		{
			using (DtmFixture f = new DtmFixture(""))
			{
				// The &amp; in the formatted XML is parsed to a plain ampersand, so GetParameters,
				// the frame and VarTag all see the tag as Line & 4.
				Assert.True(f.Dtm.SetParameters("", string.Format(CPARAMETERS, "Line &amp; 4")));
				XElement device = DtmFixture.Xml(f.Dtm.GetParameters()).Element("DtmDevice");
				Assert.Equal(new[] { "UC-PROG1-USB", "DORDEVEL+QUADALIO GmbH", "1.4.0.7", "2016-04-26", "USB programming adapter", "Line & 4" },
					new[] { "name", "vendor", "version", "date", "description", "tag" }.Select(a => Attr(device, a)));
				Assert.Equal("UC-PROG1", Attr(device.Element("BusCategory"), "name"));
				Assert.Equal(2, device.Elements("Language").Count());
				// SetParameters passes the new tag to the frame as a single name=value entry and
				// marks VarTag with STATUS_DTM_SET.
				Assert.Equal(new[] { "VarTag=Line & 4" }, f.Frame.Parameters);
				Assert.Equal(OBJECT_STATUS.STATUS_DTM_SET, f.Bo.GetObject(DATASET.DATASET_DEFAULT, (int)VAR.VarTag).Status);
			}
		}

		[Fact]
		public void DocumentationPrintsTheConfigurationWithValues()
		{
			using (DtmFixture f = new DtmFixture("A1"))
			{
				f.Bo.GetObject(DATASET.DATASET_DEFAULT, (int)VAR.VarSerialPort).Value = "A1";
				f.Bo.GetObject(DATASET.DATASET_DEFAULT, (int)VAR.VarTag).Value = "T7";
				// Each Variable maps its label to its value attribute; ToDictionary throws if two
				// Variable elements share a label.
				var values = DtmFixture.Xml(f.Dtm.GetDocumentation(100)).Descendants("Variable").ToDictionary(v => Attr(v, "label"), v => Attr(v, "value"));
				Assert.Equal(new[] { "Manufacturer", "Device type", "Function", "Part number", "Tag", "USB port" }, values.Keys);
				Assert.Equal(new[] { "DORDEVEL+QUADALIO GmbH", "UC-PROG1-USB", "USB programming adapter", "0000000", "T7", "A1" }, values.Values);
				// Documentation is produced for the configuration function 100; the about function
				// 300 yields an empty string.
				Assert.Equal("", f.Dtm.GetDocumentation(300));
			}
		}

		[Fact]
		public void FunctionsListTheFourFunctionsAfterAPortScan()
		{
			using (DtmFixture f = new DtmFixture(""))
			{
				// GetFunctions runs a port scan, and the scan picks up simulated adapter A1 with
				// version 1.0 from this variable.
				Environment.SetEnvironmentVariable("UCPROG1_SIM_DEVICES", "A1:1.0");
				var functions = DtmFixture.Xml(f.Dtm.GetFunctions("")).Descendants("Function")
					.Select(e => Attr(e, "id") + " " + Attr(e, "name") + " " + Attr(e, "progId"));
				// Help, id 190, has no ProgId, so its entry ends in an empty progId after the
				// space.
				Assert.Equal(new[] { "100 Configuration QuasaVik.ConfigurationControl", "200 Monitor QuasaVik.MonitorControl", "190 Help... ",
					"300 About QuasaVik.AboutControl" }, functions);
				// Port list entries are value=display pairs, each ending with |; the first has an
				// empty value and stands for using the first available port.
				Assert.Equal("=use first available port|A1=A1 (1.0)|", f.Value(VAR.VarAvailablePorts));
			}
		}

		[Fact]
		public void HelpFallsBackToTheDefaultFileAndTellsTheFrame()
		{
			using (DtmFixture f = new DtmFixture(""))
			{
				// 0x407 is one of the two language ids GetInformation lists. The help request
				// succeeds under it, and only that invocation is reported to the frame as
				// finished.
				f.Dtm.LanguageId = 0x407;
				Assert.True(f.Dtm.InvokeFunctionRequest("7", 190));
				// InvokeFunctionRequest returns false for function 200 and reports no finish for
				// it.
				Assert.False(f.Dtm.InvokeFunctionRequest("8", 200));
				Assert.Equal(new[] { "7=True" }, f.Frame.Finished);
			}
		}

		[Fact]
		public void PortListOffersFirstPortAttachedAndMissingAdapters()
		{
			using (DtmFixture f = new DtmFixture(""))
			{
				// Before any scan, the list holds only the first-available-port entry.
				Assert.Equal("=use first available port|", f.Value(VAR.VarAvailablePorts));
				Environment.SetEnvironmentVariable("UCPROG1_SIM_DEVICES", "A1:1.0;B2:2.0");
				f.Bo.WriteGUIValue(DATASET.DATASET_DEFAULT, (int)VAR.VarScanForPorts, 1);
				Assert.Equal("=use first available port|A1=A1 (1.0)|B2=B2 (2.0)|", f.Value(VAR.VarAvailablePorts));
				// A loaded port that the last scan did not find is listed right after the first
				// entry and marked NOT AVAILABLE.
				f.Bo.LoadPersistentData(new Hashtable { { "VarSerialPort", "C3" } });
				Assert.Equal("=use first available port|C3=C3 (NOT AVAILABLE)|A1=A1 (1.0)|B2=B2 (2.0)|", f.Value(VAR.VarAvailablePorts));
				// Once another port is chosen and the ports are rescanned, C3 is dropped, because
				// it is neither found nor selected any more.
				f.Bo.WriteGUIValue(DATASET.DATASET_DEFAULT, (int)VAR.VarSerialPort, "B2");
				f.Bo.WriteGUIValue(DATASET.DATASET_DEFAULT, (int)VAR.VarScanForPorts, 1);
				Assert.Equal("=use first available port|A1=A1 (1.0)|B2=B2 (2.0)|", f.Value(VAR.VarAvailablePorts));
			}
		}

		[Fact]
		public void PortIsWritableWhileTheCommunicationIsSetAndReadOnlyWhenReleased()
		{
			using (DtmFixture f = new DtmFixture(""))
			{
				// Handling follows the communication state for both the port and the scan trigger:
				// writable while set, read-only once released.
				f.Dtm.SetCommunication();
				Assert.Equal(HANDLING.READWRITE, f.Bo.GetObject(DATASET.DATASET_DEFAULT, (int)VAR.VarSerialPort).Handling);
				f.Dtm.ReleaseCommunication();
				Assert.Equal(HANDLING.READONLY, f.Bo.GetObject(DATASET.DATASET_DEFAULT, (int)VAR.VarSerialPort).Handling);
				Assert.Equal(HANDLING.READONLY, f.Bo.GetObject(DATASET.DATASET_DEFAULT, (int)VAR.VarScanForPorts).Handling);
			}
		}

		/// <summary>Runs the COM (un)registration functions of the assembly, as the registration tool does.</summary>
		private static void Register(Type attribute)
		{
			foreach (Type type in typeof(DtmMain).Assembly.GetTypes())
			{
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.IsDefined(attribute, false)))
				{
					// Registration functions take either the registry key text or the Type. The
					// key is built with braces around type.GUID, because Guid.ToString gives none.
					// A method without parameters would make [0] throw.
					bool byKey = method.GetParameters()[0].ParameterType == typeof(string);
					method.Invoke(null, new object[] { byKey ? (object)(@"HKEY_CLASSES_ROOT\CLSID\{" + type.GUID + "}") : type });
				}
			}
		}

		[Fact]
		public void RegistrationWritesAndRemovesTheKeys()
		{
			// The DTM's category key and the monitor control's ProgId key are checked under
			// HKEY_CURRENT_USER\Software\Classes, where the registration functions write when
			// called this way.
			string dtm = @"Software\Classes\CLSID\{C78BD9C8-13EE-46A6-9964-8B07338AF8CA}\Implemented Categories\FDT DTM";
			string monitor = @"Software\Classes\CLSID\{D6187DAE-53F5-49AA-B4D4-210635E46C41}\ProgId";
			Register(typeof(ComRegisterFunctionAttribute));
			Assert.NotNull(Registry.CurrentUser.OpenSubKey(dtm));
			Assert.Equal("QuasaVik.MonitorControl", Registry.CurrentUser.OpenSubKey(monitor).GetValue(""));
			// Unregistering removes both keys again, so a passing run leaves no registration
			// behind.
			Register(typeof(ComUnregisterFunctionAttribute));
			Assert.Null(Registry.CurrentUser.OpenSubKey(dtm));
			Assert.Null(Registry.CurrentUser.OpenSubKey(monitor));
		}
	}
}
