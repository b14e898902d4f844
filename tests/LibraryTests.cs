/*
 * Tests the library's command objects, XML converter, connect validator and number-text helpers
 * directly, without a frame. They use a TestBo and a TestDtm whose recording frame and
 * communication module let the tests observe messages and disconnects. Command tests build a read
 * or write transaction, attach a reply and an error through Reply, and pass it back to the
 * command's OnTransactionResponse. They then inspect variables in the ONLINE or WORK dataset and
 * the OnCmdReadResponse events gathered by Watch. Converter tests parse the produced XML with LINQ
 * to XML, and validator tests feed transactions and a block state to the validator callback while
 * recording ValidateFinished.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using CWBaseDefinitions;
using CWGenericBase;
using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.Cmds;
using SELBERO.DTM.General;
using SELBERO.DTM.UCPROG1;
using Xunit;

namespace UCPROG1Tests
{
	/// <summary>A device DTM's business object: int variables 1 to 15 in every dataset.</summary>
	public class TestBo : BaseBo
	{
		/// <summary>
		/// AddObjectInt gives each id an int 0. Tests and commands later assign floats and strings
		/// to the same ids and read them back through Int, Float and String.
		/// </summary>
		public TestBo(string path = "") : base(path) { for (int i = 1; i <= 15; i++) AddObjectInt(i, 0); }
		/// <summary>
		/// On reads the ONLINE dataset and Work the WORK dataset; each command writes into one or
		/// the other.
		/// </summary>
		public CWGenericDataType On(int id) { return GetObject(DATASET.ONLINE, id); }
		public CWGenericDataType Work(int id) { return GetObject(DATASET.DATASET_WORK, id); }
	}

	/// <summary>A device DTM (labels in devicedata/) on a recording frame whose comm module counts disconnects.</summary>
	public class TestDtm : CWBaseDTM
	{
		/// <summary>
		/// The folder is resolved next to the built test assembly, so the label data must be copied
		/// there with the build.
		/// </summary>
		public static readonly string Data = Path.Combine(Path.GetDirectoryName(typeof(TestDtm).Assembly.Location), "devicedata");
		public readonly RecordingFrame Rec = new RecordingFrame();
		public int Disconnects;

		public TestDtm()
		{
			InitializeComponents(new Comm { Dtm = this }, new TestBo(Data));
			Environment("T", Rec);
			// The validator tests expect this reference on the ID transaction the validator
			// builds.
			CommModule.CommunicationReference = "REF";
		}

		public override string DtmDataPath { get { return Data; } }

		private class Comm : CWBaseComm
		{
			public TestDtm Dtm;
			/// <summary>
			/// Counts the call and reports success, so the tests can check that a failed validation
			/// disconnects exactly once.
			/// </summary>
			public override bool DisconnectRequest() { Dtm.Disconnects++; return true; }
		}
	}

	public class LibraryTests
	{
		private const COMMUNICATION_ERROR Abort = COMMUNICATION_ERROR.USER_ABORT;
		/// <summary>
		/// N is the communication schema namespace used for the FDT root and its children; F is the
		/// data-types namespace bound to the fdt prefix.
		/// </summary>
		private static readonly XNamespace N = "x-schema:FDTUCPROG1CommunicationSchema.xml", F = "x-schema:FDTDataTypesSchema.xml";
		private readonly TestBo bo = new TestBo();

		/// <summary>
		/// Collects the ok flag of each OnCmdReadResponse event in order and checks that the sender
		/// is the command itself.
		/// </summary>
		private static List<bool> Watch(UCPROG1BaseCmd c)
		{
			List<bool> l = new List<bool>();
			c.OnCmdReadResponse += (x, ok) => { Assert.Same(c, x); l.Add(ok); };
			return l;
		}

		/// <summary>
		/// Fills in the reply and the error as a finished transaction would carry them, then hands
		/// the transaction to the command; the return value is the command's verdict.
		/// </summary>
		private static bool Reply(UCPROG1BaseCmd c, UCPROG1TransactionInfo t, string reply, COMMUNICATION_ERROR err)
		{
			t.SetCmdResponseData(reply);
			t.CommError = err;
			return c.OnTransactionResponse(t);
		}

		/// <summary>
		/// Every transaction here uses the communication reference C, which Check expects.
		/// </summary>
		private static bool Read(UCPROG1BaseCmd c, string reply, COMMUNICATION_ERROR err = COMMUNICATION_ERROR.NONE) { return Reply(c, c.GetReadTransaction("C"), reply, err); }
		private static bool Write(UCPROG1BaseCmd c, string reply, COMMUNICATION_ERROR err = COMMUNICATION_ERROR.NONE) { return Reply(c, c.GetWriteTransaction("C"), reply, err); }
		private static string Out(UCPROG1BaseCmd c) { return c.GetWriteTransaction("C").CmdRequestData; }

		private static void Check(UCPROG1TransactionInfo t, UCPROG1CMD cmd, string scmd, string data, int timeout)
		{
			Assert.Equal(new object[] { "C", cmd, scmd, data, timeout }, new object[] { t.CommRef, t.Cmd, t.StringCmd, t.CmdRequestData, t.Timeout });
		}

		/// <summary>
		/// Set and Ints act on the ONLINE dataset, which the command tests read and write.
		/// </summary>
		private void Set(int id, object v) { bo.On(id).Value = v; }
		private int[] Ints(params int[] ids) { return ids.Select(i => bo.On(i).Int).ToArray(); }

		// Job 17: command objects

		[Fact]
		public void IntCmdBuildsEnumTransactionsAndTakesReadReply()
		{
			// Enum commands carry no text command and default to a 200 ms timeout in both
			// directions.
			UCPROG1IntCmd c = new UCPROG1IntCmd(bo, UCPROG1CMD.BW, 1);
			Set(1, 12);
			Check(c.GetReadTransaction("C"), UCPROG1CMD.BW, "", null, 200);
			// Reads carry no request data; writes carry the variable's value as text.
			Check(c.GetWriteTransaction("C"), UCPROG1CMD.BW, "", "12", 200);
			c.ReadTimeout = 500;
			c.WriteTimeout = 700;
			Check(c.GetReadTransaction("C"), UCPROG1CMD.BW, "", null, 500);
			Check(c.GetWriteTransaction("C"), UCPROG1CMD.BW, "", "12", 700);
			List<bool> ev = Watch(c);
			// WriteGUIValue marks the variable to be written. A successful read overwrites the
			// value with the reply and clears the mark.
			bo.WriteGUIValue(DATASET.ONLINE, 1, 5);
			Assert.True(Read(c, "34"));
			Assert.Equal(34, bo.On(1).Int);
			Assert.False(bo.On(1).ToBeWritten);
			Assert.Equal(new[] { true }, ev);
		}

		[Fact]
		public void StringCmdSendsItsTextAndTakesItsReplyAsRead()
		{
			UCPROG1IntCmd c = new UCPROG1IntCmd(bo, "ABC", 1);
			// A text command has Cmd NULL and a hash key made of the enum name, an underscore and
			// the text.
			Assert.Equal("NULL_ABC", c.Hashkey);
			UCPROG1TransactionInfo r = c.GetReadTransaction("C");
			Check(r, UCPROG1CMD.NULL, "ABC", "ABC", 200);
			Assert.Equal("NULL_ABC", r.Hashkey);
			Set(1, 12);
			// Write data is the text, '=' and the value: ABC=12.
			Check(c.GetWriteTransaction("C"), UCPROG1CMD.NULL, "ABC", "ABC=12", 200);
			c.ReadTimeout = 300;
			c.WriteTimeout = 400;
			Check(c.GetReadTransaction("C"), UCPROG1CMD.NULL, "ABC", "ABC", 300);
			Check(c.GetWriteTransaction("C"), UCPROG1CMD.NULL, "ABC", "ABC=12", 400);
			List<bool> ev = Watch(c);
			Assert.True(Read(c, "34"));
			Assert.Equal(34, bo.On(1).Int);
			Assert.Equal(new[] { true }, ev);
			Set(1, 12);
			// A write reply is not taken as a value: the result is false, the variable keeps 12
			// and no read event fires.
			Assert.False(Write(c, "99"));
			Assert.Equal(12, bo.On(1).Int);
			Assert.Single(ev);
			// A failed read returns false and raises the event with false.
			Assert.False(Read(c, "", Abort));
			Assert.Equal(new[] { true, false }, ev);
			// With an empty value, the write data is the bare text without '='.
			Set(1, "");
			Assert.Equal("ABC", Out(c));
		}

		[Fact]
		public void RepliesToWritesErrorsAndMissingVariables()
		{
			UCPROG1IntCmd c = new UCPROG1IntCmd(bo, UCPROG1CMD.TAG, 1);
			List<bool> ev = Watch(c);
			bo.WriteGUIValue(DATASET.ONLINE, 1, 7);
			// A failed write keeps the pending mark and raises no event; a failed read also keeps
			// it but raises the event with false.
			Assert.False(Write(c, "8", Abort));
			Assert.True(bo.On(1).ToBeWritten);
			Assert.Empty(ev);
			Assert.False(Read(c, "8", Abort));
			Assert.True(bo.On(1).ToBeWritten);
			Assert.Equal(new[] { false }, ev);
			// A successful write also returns false, but it clears the mark and leaves the value
			// at 7 rather than the reply 8; only successful reads return true.
			Assert.False(Write(c, "8"));
			Assert.False(bo.On(1).ToBeWritten);
			Assert.Equal(7, bo.On(1).Int);
			Assert.Single(ev);
			// Id 99 is not in TestBo, so the read fails and reports false.
			UCPROG1IntCmd missing = new UCPROG1IntCmd(bo, UCPROG1CMD.TAG, 99);
			List<bool> ev2 = Watch(missing);
			Assert.False(Read(missing, "8"));
			Assert.Equal(new[] { false }, ev2);
		}

		[Fact]
		public void FloatCmd()
		{
			UCPROG1FloatCmd c = new UCPROG1FloatCmd(bo, UCPROG1CMD.OF1, 1);
			Assert.True(Read(c, "12.5"));
			Assert.Equal(12.5f, bo.On(1).Float);
			Set(1, 2.25f);
			Assert.Equal("2.25", Out(c));
		}

		[Fact]
		public void FloatNECmd()
		{
			// NE reads as -9999, and -9999 is written back as NE. Other values use the two-decimal
			// form, so 1.5 is written as 1.50.
			UCPROG1FloatNECmd c = new UCPROG1FloatNECmd(bo, UCPROG1CMD.NED, 1);
			Read(c, "NE");
			Assert.Equal(-9999f, bo.On(1).Float);
			Assert.Equal("NE", Out(c));
			Read(c, "1.5");
			Assert.Equal(1.5f, bo.On(1).Float);
			Assert.Equal("1.50", Out(c));
		}

		[Fact]
		public void FixedStringCmdPadsFromTheTemplate()
		{
			// The bool picks where the template fills in: true keeps the value at the left and
			// pads the right, false pads the left. Text longer than the template is sent
			// unchanged.
			UCPROG1FixedStringCmd left = new UCPROG1FixedStringCmd(bo, UCPROG1CMD.TAG, 1, "0000", true);
			UCPROG1FixedStringCmd right = new UCPROG1FixedStringCmd(bo, UCPROG1CMD.TAG, 1, "0000", false);
			Set(1, "7");
			Assert.Equal("7000", Out(left));
			Assert.Equal("0007", Out(right));
			Set(1, "12345");
			Assert.Equal("12345", Out(left));
			// Reads store the reply exactly as given, padding included.
			Assert.True(Read(right, "0042"));
			Assert.Equal("0042", bo.On(1).String);
		}

		[Fact]
		public void EnumItemCmdMapsWordsToIndexes()
		{
			// Each word maps to its position in the list. Matching is case-sensitive, so auto does
			// not match AUTO and yields 0. An index past the end is written as the first word.
			UCPROG1EnumItemCmd c = new UCPROG1EnumItemCmd(bo, UCPROG1CMD.LOC, 1, "OFF", "ON", "AUTO");
			Assert.True(Read(c, "AUTO"));
			Assert.Equal(2, bo.On(1).Int);
			Assert.True(Read(c, "auto"));
			Assert.Equal(0, bo.On(1).Int);
			Set(1, 1);
			Assert.Equal("ON", Out(c));
			Set(1, 3);
			Assert.Equal("OFF", Out(c));
		}

		[Fact]
		public void IntListCmdSplitsFieldsAndClearsEveryVariable()
		{
			UCPROG1IntListCmd c = new UCPROG1IntListCmd(bo, UCPROG1CMD.SCT, 1, 2, 3);
			// Spaces around fields are accepted on read; the write form joins the values with
			// commas only.
			Assert.True(Read(c, "4, 5,6"));
			Assert.Equal(new[] { 4, 5, 6 }, Ints(1, 2, 3));
			Assert.Equal("4,5,6", Out(c));
			// A write response clears the pending mark of every listed variable, not just the
			// first.
			bo.WriteGUIValue(DATASET.ONLINE, 3, 9);
			Write(c, "");
			Assert.False(bo.On(3).ToBeWritten);
			// One unknown id among the listed variables makes the whole read fail.
			Assert.False(Read(new UCPROG1IntListCmd(bo, UCPROG1CMD.SCT, 1, 99), "1,2"));
		}

		[Fact]
		public void DTCCmdReadsIntAndDecimalWithFallback25()
		{
			UCPROG1DTCCmd c = new UCPROG1DTCCmd(bo, UCPROG1CMD.DTC, 1, 2);
			// The first field is stored as an int and the second as a float; writing formats the
			// float with two decimals, 12.5 as 12.50.
			Assert.True(Read(c, "5,12.5"));
			Assert.Equal(5, bo.On(1).Int);
			Assert.Equal(12.5f, bo.On(2).Float);
			Assert.Equal("5,12.50", Out(c));
			// When the second field is missing, the second variable falls back to 25.
			Read(c, "6");
			Assert.Equal(6, bo.On(1).Int);
			Assert.Equal(25, bo.On(2).Int);
		}

		[Fact]
		public void EMCmdModes()
		{
			UCPROG1EMCmd c = new UCPROG1EMCmd(bo, UCPROG1CMD.EM, 1, 2, 3, 4, 5, 6);
			// The mode word is case-insensitive and decides which variables take the numbers. PT1
			// sets mode 1 and ids 2 to 4, MXN sets mode 2 and ids 5 and 6, and OFF sets mode 0 and
			// leaves the rest as they were.
			Assert.True(Read(c, "pt1,7,8,9"));
			Assert.Equal(new[] { 1, 7, 8, 9 }, Ints(1, 2, 3, 4));
			Assert.Equal("PT1,7,8,9", Out(c));
			Read(c, "MXN,10,11");
			Assert.Equal(new[] { 2, 10, 11 }, Ints(1, 5, 6));
			Assert.Equal("MXN,10,11", Out(c));
			Read(c, "OFF");
			Assert.Equal(new[] { 0, 7, 10 }, Ints(1, 2, 5));
			// Mode 0 is written as NONE, although OFF was read.
			Assert.Equal("NONE", Out(c));
		}

		[Fact]
		public void FODCmdModes()
		{
			UCPROG1FODCmd c = new UCPROG1FODCmd(bo, UCPROG1CMD.FODH, 1, 2, 3);
			Assert.True(Read(c, "3,4"));
			Assert.Equal(new[] { 0, 3, 4 }, Ints(1, 2, 3));
			Assert.Equal("3,4", Out(c));
			Read(c, "I");
			Assert.Equal(new[] { 1, 0, 0 }, Ints(1, 2, 3));
			Assert.Equal("I", Out(c));
			Read(c, "-1");
			Assert.Equal(2, bo.On(1).Int);
			Assert.Equal("-1", Out(c));
		}

		[Fact]
		public void HysteresisCmdUnits()
		{
			UCPROG1HysteresisCmd c = new UCPROG1HysteresisCmd(bo, UCPROG1CMD.SH11, 1, 2, 3);
			// A trailing % sets the unit flag to 1 and stores the number in id 3. Without it, the
			// flag is 0 and the number goes to id 2, leaving id 3 at 12.5.
			Assert.True(Read(c, "12.5%"));
			Assert.Equal(1, bo.On(1).Int);
			Assert.Equal(12.5f, bo.On(3).Float);
			Assert.Equal("12.50%", Out(c));
			Read(c, "7");
			Assert.Equal(0, bo.On(1).Int);
			Assert.Equal(7f, bo.On(2).Float);
			Assert.Equal(12.5f, bo.On(3).Float);
			// A whole number is written without decimals: 7 rather than 7.00.
			Assert.Equal("7", Out(c));
		}

		[Fact]
		public void ActionCmdReportsPlusAsSuccessToTheFrame()
		{
			TestDtm dtm = new TestDtm();
			TestBo dbo = (TestBo)dtm.BOModule;
			// The action carries no write data. + counts as success and - as failure, and each is
			// reported to the frame with the text of the given label, here done and failed.
			UCPROG1ActionCmd c = new UCPROG1ActionCmd(dbo, UCPROG1CMD.DEF, "ActOk", "ActFail");
			Assert.Equal("", Out(c));
			List<bool> ev = Watch(c);
			Assert.True(Read(c, "+"));
			Assert.False(Read(c, "-"));
			Assert.Equal(new[] { "done", "failed" }, dtm.Rec.Errors);
			Assert.Equal(new[] { true, false }, ev);
			// Empty label ids keep the result and the event but send no message, so the frame
			// still holds two.
			UCPROG1ActionCmd quiet = new UCPROG1ActionCmd(dbo, UCPROG1CMD.DEF, "", "");
			Assert.True(Read(quiet, "+"));
			Assert.False(Read(quiet, "-"));
			Assert.Equal(2, dtm.Rec.Errors.Count);
		}

		[Fact]
		public void StringCmdResetOnErrorClearsItsVariable()
		{
			UCPROG1StringCmd c = new UCPROG1StringCmd(bo, UCPROG1CMD.IDD, 1);
			Assert.True(Read(c, "abc"));
			Assert.Equal("abc", bo.On(1).String);
			bo.WriteGUIValue(DATASET.DATASET_WORK, 1, "keep");
			// A failed write keeps the WORK value and its pending mark; with ResetOnError the
			// value becomes empty and the mark is cleared.
			Write(c, "", Abort);
			Assert.Equal("keep", bo.Work(1).String);
			Assert.True(bo.Work(1).ToBeWritten);
			c.ResetOnError = true;
			Write(c, "", Abort);
			Assert.Equal("", bo.Work(1).String);
			Assert.False(bo.Work(1).ToBeWritten);
		}

		/// <summary>
		/// Complete measurement reply for the RD tests; replacing its first two characters with 00
		/// makes the first reading invalid.
		/// </summary>
		private const string RdFull = "05" + "10" + "3412" + "0000" + "000000" + "2C0105" + "F401" + "E609" + "00" + "83" + "B1";

		private TestBo Rd(string type, string reply, int low = 0, int high = 1000)
		{
			TestBo b = new TestBo();
			for (int i = 1; i <= 11; i++) b.Work(i).Value = 7;
			b.Work(14).Value = low;
			b.Work(15).Value = high;
			// Ids 12 and 13 receive the trend line and the output value.
			Read(new UCPROG1RDCmd(b, type, UCPROG1CMD.RD, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15), reply);
			return b;
		}

		private static void Trend(TestBo b, string last)
		{
			// The trend line is a timestamp with milliseconds, a colon and a space, then the
			// latest reading, for example SS2=1.
			Assert.Matches(@"^\d{4}/\d\d/\d\d \d\d:\d\d:\d\d\.\d{3}: " + last + "$", b.Work(12).String);
		}

		[Fact]
		public void RDCmdParsesMeasurementReplyIntoWorkDataset()
		{
			TestBo b = Rd("", RdFull);
			Assert.Equal(300.5f, b.Work(1).Float);
			Assert.True(b.Work(1).Validity);
			Assert.Equal(25.34f, b.Work(2).Float);
			// sw1, sw2, echo, result, echo/hardware/signal error, local, teach
			Assert.Equal(new[] { 244, 1, 0, 1, 1, 1, 0, 4, 3 }, Enumerable.Range(3, 9).Select(i => b.Work(i).Int).ToArray());
			Trend(b, "SS2=1");
			// Parsing writes only the WORK dataset; the ONLINE copy of id 3 stays 0.
			Assert.Equal(0, b.On(3).Int);
			b = Rd("I", RdFull);
			Assert.Equal(12f, b.Work(13).Float);
			Trend(b, "IOUT=12");
			Assert.Equal(4f, Rd("I", RdFull, 500, 500).Work(13).Float);
			b = Rd("U", RdFull);
			Assert.Equal(5f, b.Work(13).Float);
			Trend(b, "UOUT=5");
			b = Rd("", "00" + RdFull.Substring(2));
			Assert.Equal(0, b.Work(1).Int);
			Assert.False(b.Work(1).Validity);
			// A reply of only four characters leaves the reading invalid and resets ids 2 to 11 to
			// 0, overwriting the 7s.
			b = Rd("", "0510");
			Assert.False(b.Work(1).Validity);
			Assert.Equal(0, b.Work(2).Int);
			Assert.Equal(new int[9], Enumerable.Range(3, 9).Select(i => b.Work(i).Int).ToArray());
			Trend(b, "SS2=0");
			Assert.Equal(0, Rd("I", "0510").Work(13).Int);
		}

		// Job 18: XML converter

		private static XElement Frame(string xml, XName child)
		{
			// Checks the root name and the fdt prefix binding, then returns the single child with
			// the given name; Single throws if there is none or more than one.
			XElement root = XDocument.Parse(xml).Root;
			Assert.Equal(N + "FDT", root.Name);
			Assert.Equal(F, root.GetNamespaceOfPrefix("fdt"));
			return root.Elements().Single(e => e.Name == child);
		}

		private static string Attr(string xml, XName child, string attr) { return (string)Frame(xml, child).Attribute(attr); }
		private static string[] Attrs(XElement e, params string[] names) { return names.Select(a => (string)e.Attribute(a)).ToArray(); }

		private static string Doc(string body)
		{
			// Builds an FDT document in the same namespaces the converter writes, as input for the
			// parsing tests.
			return "<FDT xmlns=\"" + N + "\" xmlns:fdt=\"" + F + "\">" + body + "</FDT>";
		}

		[Fact]
		public void ConnectRequestWithAndWithoutDeviceType()
		{
			UCPROG1XMLConverter typed = new UCPROG1XMLConverter("UC-X");
			// The deviceType attribute is written only when a type was given.
			Assert.Equal("UC-X", Attr(typed.ConnectRequest(), N + "ConnectRequest", "deviceType"));
			Assert.Null(Attr(new UCPROG1XMLConverter().ConnectRequest(), N + "ConnectRequest", "deviceType"));
			Func<string, string> type = xml => ((UCPROG1ConnectInfo)typed.ConvertConnectRequest(null, "1", UCPROG1Consts.CPROTID_UCPROG1, xml)).DeviceType;
			Assert.Equal("UC-X", type(typed.ConnectRequest()));
			// A request without deviceType, or text that is not XML, yields an empty device type
			// rather than an error.
			Assert.Equal("", type(new UCPROG1XMLConverter().ConnectRequest()));
			Assert.Equal("", type("garbage"));
		}

		[Fact]
		public void ConnectAndDisconnectResponses()
		{
			UCPROG1XMLConverter conv = new UCPROG1XMLConverter();
			BaseConnectInfo info = new BaseConnectInfo(null, "1", "") { CommRef = "R1" };
			Assert.Equal("R1", Attr(conv.ConvertConnectResponse(true, info), N + "ConnectResponse", "communicationReference"));
			Assert.Equal("R1", Attr(conv.ConvertDisconnectResponse(true, info), N + "DisconnectResponse", "communicationReference"));
			// A failed result and a null connect info both produce an fdt:CommunicationError with
			// noConnection.
			foreach (string xml in new[] { conv.ConvertConnectResponse(false, info), conv.ConvertConnectResponse(true, null),
				conv.ConvertDisconnectResponse(false, info), conv.ConvertDisconnectResponse(true, null) })
				Assert.Equal("noConnection", Attr(xml, F + "CommunicationError", "communicationError"));
		}

		[Fact]
		public void TransactionRequestFrame()
		{
			UCPROG1XMLConverter conv = new UCPROG1XMLConverter();
			UCPROG1TransactionInfo t = UCPROG1TransactionInfo.MakeTransaction("R", UCPROG1CMD.TAG, "", "a<\"&>b", 300);
			Assert.True(conv.ConvertTransactionRequest(t));
			XElement e = Frame(t.FieldbusFrameRequest, N + "DataExchangeRequest");
			// Special characters in the request data survive the round trip, because they are
			// escaped in the attribute.
			Assert.Equal(new[] { "R", "300", "TAG", "a<\"&>b" }, Attrs(e, "communicationReference", "timeout", "cmd", "cmdrequestdata"));
			t = UCPROG1TransactionInfo.MakeTransaction("R", UCPROG1CMD.ID);
			Assert.True(conv.ConvertTransactionRequest(t));
			e = Frame(t.FieldbusFrameRequest, N + "DataExchangeRequest");
			// Without request data the attribute is left out, and MakeTransaction without a
			// timeout uses 200.
			Assert.Equal(new[] { "200", "ID", null }, Attrs(e, "timeout", "cmd", "cmdrequestdata"));
			// Transactions that are not a UCPROG1TransactionInfo, and a null failed transaction,
			// are refused with false.
			Assert.False(conv.ConvertTransactionRequest(new BaseTransactionInfo()));
			Assert.False(conv.ConvertTransactionResponse(new BaseTransactionInfo()));
			Assert.False(conv.ConvertFailedTransactionResponse(null, COMMUNICATION_ERROR.COMM_ERROR_Busy));
		}

		[Fact]
		public void TransactionResponseFrameEscapesRequestAndResponseData()
		{
			UCPROG1XMLConverter conv = new UCPROG1XMLConverter();
			UCPROG1TransactionInfo t = UCPROG1TransactionInfo.MakeTransaction("R", UCPROG1CMD.TAG, "", "x\"&<");
			t.SetCmdResponseData("a<\"&>'b");
			Assert.True(conv.ConvertTransactionResponse(t));
			XElement e = Frame(t.FieldbusFrameResponse, N + "DataExchangeResponse");
			Assert.Equal(new[] { "R", "TAG", "x\"&<", "a<\"&>'b" }, Attrs(e, "communicationReference", "cmd", "cmdrequestdata", "cmdresponsedata"));
			t = UCPROG1TransactionInfo.MakeTransaction("R", UCPROG1CMD.ID);
			t.SetCmdResponseData("");
			conv.ConvertTransactionResponse(t);
			// An ID transaction made without request data gets no cmdrequestdata attribute in its
			// response frame.
			Assert.Null(Attr(t.FieldbusFrameResponse, N + "DataExchangeResponse", "cmdrequestdata"));
		}

		[Theory]
		[InlineData(COMMUNICATION_ERROR.COMM_ERROR_Abort, "abort")]
		[InlineData(COMMUNICATION_ERROR.COMM_ERROR_Busy, "busy")]
		[InlineData(COMMUNICATION_ERROR.COMM_ERROR_DtmSpecific, "dtmSpecific")]
		[InlineData(COMMUNICATION_ERROR.COMM_ERROR_InvalidCommunicationReference, "invalidCommunicationReference")]
		[InlineData(COMMUNICATION_ERROR.COMM_ERROR_NoConnection, "noConnection")]
		[InlineData(COMMUNICATION_ERROR.COMM_ERROR_NoParallelServices, "noParallelServices")]
		[InlineData(COMMUNICATION_ERROR.COMM_ERROR_NoPendingRequest, "noPendingRequest")]
		[InlineData(COMMUNICATION_ERROR.COMM_ERROR_Timeout, "timeout")]
		[InlineData(COMMUNICATION_ERROR.COMM_ERROR_UnknownError, "unknownError")]
		[InlineData(COMMUNICATION_ERROR.USER_ABORT, "unknownError")]
		[InlineData(COMMUNICATION_ERROR.NONE, "unknownError")]
		public void FailedTransactionResponseNamesTheError(COMMUNICATION_ERROR error, string name)
		{
			// Each listed error maps to its FDT name; USER_ABORT and NONE have no name of their
			// own and map to unknownError.
			UCPROG1TransactionInfo t = UCPROG1TransactionInfo.MakeTransaction("R", UCPROG1CMD.ID);
			Assert.True(new UCPROG1XMLConverter().ConvertFailedTransactionResponse(t, error));
			Assert.Equal(name, Attr(t.FieldbusFrameResponse, F + "CommunicationError", "communicationError"));
		}

		[Fact]
		public void GatewayRequestIsParsedWithDefaults()
		{
			UCPROG1XMLConverter conv = new UCPROG1XMLConverter();
			// Parses a DataExchangeRequest as the gateway side receives it, with invoke id 7.
			Func<string, UCPROG1TransactionInfo> parse = attrs => (UCPROG1TransactionInfo)conv.ConvertTransactionRequest(null, "7",
				Doc("<DataExchangeRequest " + attrs + "/>"));
			UCPROG1TransactionInfo t = parse("communicationReference=\"R\" cmd=\"tAg\" timeout=\"300\" cmdrequestdata=\"x\"");
			// cmd is matched case-insensitively, so tAg gives TAG; a parsed request has an empty
			// text command.
			Assert.Equal(new object[] { "R", UCPROG1CMD.TAG, 300, "x", "7", "" }, new object[] { t.CommRef, t.Cmd, t.Timeout, t.CmdRequestData, t.InvokeID, t.StringCmd });
			t = parse("");
			// Missing attributes default to an empty reference, NOP, 200 ms and no request data;
			// an unknown cmd or a non-numeric timeout falls back to the same defaults.
			Assert.Equal(new object[] { "", UCPROG1CMD.NOP, 200, null, "7" }, new object[] { t.CommRef, t.Cmd, t.Timeout, t.CmdRequestData, t.InvokeID });
			t = parse("cmd=\"bogus\" timeout=\"abc\"");
			Assert.Equal(new object[] { UCPROG1CMD.NOP, 200 }, new object[] { t.Cmd, t.Timeout });
			// Text that is not XML, or an element other than a DataExchangeRequest, gives null.
			Assert.Null(conv.ConvertTransactionRequest(null, "7", "garbage"));
			Assert.Null(conv.ConvertTransactionRequest(null, "7", Doc("<ConnectRequest/>")));
		}

		[Fact]
		public void TransactionResponseIsParsed()
		{
			UCPROG1XMLConverter conv = new UCPROG1XMLConverter();
			Func<string, UCPROG1TransactionInfo, bool> parse = (xml, info) => { info.FieldbusFrameResponse = xml; return conv.ConvertIFdtCommunicationEvent_OnTransactionResponse(info); };
			UCPROG1TransactionInfo t = UCPROG1TransactionInfo.MakeTransaction("R", UCPROG1CMD.ID);
			// Entity references are decoded, so a&amp;b becomes a&b; a missing cmdresponsedata
			// gives an empty string.
			Assert.True(parse(Doc("<DataExchangeResponse cmd=\"ID\" cmdresponsedata=\"a&amp;b\"/>"), t));
			Assert.Equal("a&b", t.CmdResponseData);
			Assert.True(parse(Doc("<DataExchangeResponse cmd=\"ID\"/>"), t));
			Assert.Equal("", t.CmdResponseData);
			// Non-XML text and CommunicationError replies return false, and so does a transaction
			// that is not a UCPROG1TransactionInfo.
			Assert.False(parse("garbage", t));
			Assert.False(parse(Doc("<fdt:CommunicationError communicationError=\"busy\"/>"), t));
			BaseTransactionInfo other = new BaseTransactionInfo { FieldbusFrameResponse = Doc("<DataExchangeResponse cmdresponsedata=\"1\"/>") };
			Assert.False(conv.ConvertIFdtCommunicationEvent_OnTransactionResponse(other));
		}

		[Fact]
		public void ConnectResponseGivesCommRefOrRaisesConnectFailed()
		{
			UCPROG1XMLConverter conv = new UCPROG1XMLConverter();
			List<string> reasons = new List<string>();
			// Failures raise OnConnectRequestFailed with a reason and return false, leaving the
			// reference untouched.
			conv.OnConnectRequestFailed += r => reasons.Add(r);
			string commref = "";
			Assert.True(conv.ConvertIFdtCommunicationEvent_OnConnectResponse(Doc("<ConnectResponse communicationReference=\"R9\"/>"), ref commref));
			Assert.Equal("R9", commref);
			Assert.Empty(reasons);
			Assert.False(conv.ConvertIFdtCommunicationEvent_OnConnectResponse(Doc("<fdt:CommunicationError communicationError=\"busy\"/>"), ref commref));
			Assert.False(conv.ConvertIFdtCommunicationEvent_OnConnectResponse(Doc("<DisconnectResponse/>"), ref commref));
			Assert.False(conv.ConvertIFdtCommunicationEvent_OnConnectResponse("garbage", ref commref));
			// The expected reason for non-XML input is the message XmlDocument gives for the same
			// text, so the test holds whatever language the runtime's messages are in.
			string parseError = Assert.Throws<XmlException>(() => new XmlDocument().LoadXml("garbage")).Message;
			// A communication error reports its attribute value, and an unexpected element reports
			// Unknown error.
			Assert.Equal(new[] { "busy", "Unknown error", parseError }, reasons);
			Assert.Equal("R9", commref);
		}

		// Job 19: connect validator

		private static bool? Validate(TestDtm dtm, string devid, bool search, string readid, TBLOCK_STATE state)
		{
			// MsgInvalid is the label id of the invalid-id message; search switches the comparison
			// away from exact equality.
			UCPROG1ConnectValidator v = new UCPROG1ConnectValidator(dtm, devid, "MsgInvalid", search);
			bool? result = null;
			// ValidateFinished may fire only once; result stays null when the block never ends.
			v.ValidateFinished += ok => { Assert.Null(result); result = ok; };
			TransactionQueue q = v.GetValidationTransactions();
			// Validation asks for exactly one ID read, with the DTM's reference REF and no request
			// data.
			UCPROG1TransactionInfo t = (UCPROG1TransactionInfo)q.Single();
			Assert.Equal(new object[] { UCPROG1CMD.ID, "REF", null }, new object[] { t.Cmd, t.CommRef, t.CmdRequestData });
			ITransactionCallback cb = v;
			t.SetCmdResponseData(readid);
			cb.OnTransactionResponse(t);
			// A TAG reply carrying the expected id is fed in as well, and it must not count as the
			// ID.
			UCPROG1TransactionInfo other = UCPROG1TransactionInfo.MakeTransaction("REF", UCPROG1CMD.TAG);
			other.SetCmdResponseData(devid);
			cb.OnTransactionResponse(other);
			cb.OnTransactionBlockStateChange(null, state);
			return result;
		}

		[Theory]
		[InlineData("UC-X", false, "UC-X", true)]
		[InlineData("UC-X", false, "UC-X2", false)]
		[InlineData("a|b", true, "xbx", true)]
		[InlineData("a|b", true, "c", false)]
		public void ValidatorComparesTheReadIdAndDisconnectsOnMismatch(string devid, bool search, string readid, bool ok)
		{
			TestDtm dtm = new TestDtm();
			// Without search, the read id must equal devid exactly, so UC-X2 fails. With search,
			// a|b accepts xbx, which contains b, and rejects c.
			Assert.Equal(ok, Validate(dtm, devid, search, readid, TBLOCK_STATE.TBLOCK_STATE_END));
			// A mismatch disconnects once and records the message with the read id filled in; a
			// match does neither.
			Assert.Equal(ok ? 0 : 1, dtm.Disconnects);
			Assert.Equal(ok ? new string[0] : new[] { "[] Device ID(" + readid + ") invalid" }, dtm.Rec.Errors);
		}

		[Fact]
		public void ValidatorFailsOnBlockErrorOrTimeout()
		{
			TestDtm dtm = new TestDtm();
			// A block error or timeout fails validation without disconnecting or sending a
			// message.
			Assert.False(Validate(dtm, "UC-X", false, "UC-X", TBLOCK_STATE.TBLOCK_STATE_ERROR));
			Assert.False(Validate(dtm, "UC-X", false, "UC-X", TBLOCK_STATE.TBLOCK_STATE_TIMEOUT));
			// While the block is only starting nothing is decided, even for a mismatching id.
			Assert.Null(Validate(dtm, "UC-X", false, "UC-Y", TBLOCK_STATE.TBLOCK_STATE_START));
			Assert.Equal(0, dtm.Disconnects);
			Assert.Empty(dtm.Rec.Errors);
		}

		// Job 20: number text

		[Theory]
		[InlineData("3.5", 3.5f)]
		[InlineData("3.456", 3.45f)]
		[InlineData(" -2.25 ", -2.25f)]
		[InlineData("-0.5", -0.5f)]
		[InlineData("7", 7f)]
		[InlineData("", 0f)]
		[InlineData("abc", 0f)]
		public void ToUCPROG1FloatKeepsTwoFractionDigits(string text, float value)
		{
			// Parsing keeps two fraction digits by truncation, so 3.456 becomes 3.45. It trims
			// spaces and turns empty or non-numeric text into 0.
			Assert.Equal(value, UCPROG1ToolFunctions.ToUCPROG1Float(text), 4);
		}

		[Theory]
		[InlineData(3.456f, "3.45")]
		[InlineData(3f, "3")]
		[InlineData(0.05f, "0.05")]
		[InlineData(2.5f, "2.50")]
		[InlineData(1.3f, "1.30")]
		[InlineData(-9999f, "-9999")]
		[InlineData(-1.5f, "-1.50")]
		[InlineData(-0.5f, "-0.50")]
		public void FloatToUCPROG1StringTruncatesToTwoDecimals(float value, string text)
		{
			Set(1, value);
			// Formatting truncates to two decimals and drops them for whole numbers. 1.3f is
			// stored just below 1.3 yet still gives 1.30, so truncation must not yield 1.29.
			Assert.Equal(text, Out(new UCPROG1FloatCmd(bo, UCPROG1CMD.OF1, 1)));
		}
	}
}
