/*
 * Tests the UC-PROG1 comm module end to end against SimulatedAdapter. Each fixture gets an adapter
 * list and a reply function; every request text the adapter receives goes into m_Requests, and
 * every change of the log variable goes into m_Log. Tests connect through the comm module, then
 * place transactions either through the non-public TransactionRequest method or through a child
 * DTM on channel 0. They assert on recorded requests, log lines, frame states and errors, and on
 * the forms the module shows. Some tests replace SimulatedAdapter.ReplyFunction partway through to
 * produce empty, malformed or missing replies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CWBaseDefinitions;
using Microsoft.Win32;
using SELBERO.DTM.UCPROG1;
using SELBERO.DTM.USB;
using UCPROG1Frame;
using Xunit;

namespace UCPROG1Tests
{
	public class CommTests
	{
		/// <summary>
		/// Registry path under the current user where the retry test stores USBRetryCount; the
		/// test's finally block deletes the whole subtree.
		/// </summary>
		private const string CREGBASE = @"SOFTWARE\SELBERO\DORDEVEL+QUADALIO\DTMS\QuasaVik";
		/// <summary>
		/// Request texts in arrival order; writes to the list take a lock on it.
		/// </summary>
		private readonly List<string> m_Requests = new List<string>();
		/// <summary>
		/// Log entries such as "Write: ID\r" or "Read : 4711&lt;CR&gt;", with the first character
		/// of each logged value removed.
		/// </summary>
		private readonly List<string> m_Log = new List<string>();

		/// <summary>A DTM whose adapter answers each request by the function and records it.</summary>
		private DtmFixture Fixture(string devices, Func<string, string> replies)
		{
			// The wrapper records the request before calling the test's function, so requests that
			// get an empty reply are recorded as well.
			DtmFixture f = new DtmFixture(devices, r => { lock (m_Requests) m_Requests.Add(r); return replies(r); });
			f.Bo.GetObject(DATASET.DATASET_DEFAULT, (int)VAR.VarLog).ValueChanged += o => { lock (m_Log) m_Log.Add(o.String.Substring(1)); };
			return f;
		}

		/// <summary>Places a transaction at the comm module, as the channel and the connection check do.</summary>
		private static ManualResetEvent Place(DtmFixture f, UCPROG1TransactionInfo info)
		{
			ManualResetEvent done = new ManualResetEvent(false);
			// TransactionRequest is non-public, so it is reached by reflection; Invoke returns
			// object, which is cast to bool, and the test requires the module to accept the
			// transaction.
			MethodInfo request = typeof(DtmComm).GetMethod("TransactionRequest", BindingFlags.NonPublic | BindingFlags.Instance);
			// The callback only sets the event, so callers read the outcome from the info object
			// they passed in.
			Assert.True((bool)request.Invoke(f.Dtm.CommModule, new object[] { info, new DelegateOnTransactionResponse(i => done.Set()) }));
			return done;
		}

		/// <summary>A transaction through the comm module, once its response has come.</summary>
		private static UCPROG1TransactionInfo Request(DtmFixture f, UCPROG1TransactionInfo info)
		{
			// Waits up to 30 s for the response callback; results are then read from the same info
			// object.
			Assert.True(Place(f, info).WaitOne(30000));
			return info;
		}

		private static Form WaitForForm(string name)
		{
			Form form = null;
			// The assignment inside the lambda keeps the matching visible form so it can be
			// returned after the wait.
			DtmFixture.WaitFor(() => (form = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Name == name && x.Visible)) != null, 30);
			return form;
		}

		private static string Text(Form form, string control)
		{
			// The form runs on its own UI thread, so the control's Text is read through Invoke.
			return (string)form.Invoke(new Func<string>(() => form.Controls[control].Text));
		}

		[Fact]
		public void ConnectOpensTheChosenAdapterAndDisconnectSendsQuit()
		{
			using (DtmFixture f = Fixture("A1;B2", r => r))
			{
				// Chooses B2 out of the two listed adapters.
				f.Bo.GetObject(DATASET.DATASET_DEFAULT, (int)VAR.VarSerialPort).Value = "B2";
				Assert.True(f.Dtm.CommModule.ConnectRequest());
				Assert.Equal(new[] { "STATE_CONNECTING", "STATE_CHECKING", "STATE_CONNECTED" }, f.Frame.States);
				HidDeviceUCProg1 b2 = HidDeviceUCProg1.GetDeviceList().Single(d => d.SerialNumber == "B2");
				Assert.Throws<System.IO.IOException>(() => b2.OpenDevice());

				Assert.True(f.Dtm.CommModule.DisconnectRequest());
				// Skip(3) passes over the three connect states, because States keeps collecting
				// across connect and disconnect.
				Assert.Equal(new[] { "STATE_DISCONNECTING", "STATE_CLOSED" }, f.Frame.States.Skip(3));
				Assert.Equal("QUIT", m_Requests.Last());
				// QUIT is logged ending in "\r\n", unlike the other writes, which end in "\r".
				Assert.Equal("Write: QUIT\r\n", m_Log.Last());
				b2.OpenDevice();
				b2.Dispose();
			}
		}

		[Fact]
		public void ConnectFailsWithThePortErrorsForAnUnknownSerialNoAdapterOrABusyOne()
		{
			using (DtmFixture f = Fixture("A1", r => r))
			{
				// ZZ is not in the adapter list; afterwards the list is emptied so that no adapter
				// exists. Both connects fail with one error each and no state change.
				f.Bo.GetObject(DATASET.DATASET_DEFAULT, (int)VAR.VarSerialPort).Value = "ZZ";
				Assert.False(f.Dtm.CommModule.ConnectRequest());
				Environment.SetEnvironmentVariable("UCPROG1_SIM_DEVICES", "");
				f.Bo.GetObject(DATASET.DATASET_DEFAULT, (int)VAR.VarSerialPort).Value = "";
				Assert.False(f.Dtm.CommModule.ConnectRequest());
				Assert.Equal(new[] { "The USB port ZZ is not available.", "The USB port  is not available." }, f.Frame.Errors);
				Assert.Empty(f.Frame.States);
			}
			using (DtmFixture f = Fixture("A1", r => r))
			using (HidDeviceUCProg1 other = HidDeviceUCProg1.GetDeviceList().Single())
			{
				// Another handle opens the only adapter first, so the module's open fails. The
				// port name in the message is empty because this test never sets VarSerialPort.
				other.OpenDevice();
				Assert.False(f.Dtm.CommModule.ConnectRequest());
				Assert.Equal("The USB port  could not be opened.", f.Frame.Errors.Last());
				Assert.Equal(new[] { "STATE_CONNECTING", "STATE_CLOSED" }, f.Frame.States);
			}
		}

		[Fact]
		public void RequestsGoOutAsOneUartReportAndLongRepliesAreJoined()
		{
			// 150 characters plus the closing CR make 151 bytes. With 59 bytes of payload per
			// report, FrameReply sends three reports (59, 59 and 33 bytes), and the module must
			// join them.
			string longReply = new string('7', 150);
			using (DtmFixture f = Fixture("A1", r => r == "ID" ? longReply : r == "*!A" ? "+" : r))
			{
				Assert.True(f.Dtm.CommModule.ConnectRequest());
				Assert.Equal(longReply, Request(f, UCPROG1TransactionInfo.MakeTransaction("", UCPROG1CMD.ID)).CmdResponseData);
				Assert.Equal("TAG=X1", Request(f, UCPROG1TransactionInfo.MakeTransaction("", UCPROG1CMD.TAG, "", "X1")).CmdResponseData);
				Assert.Equal("ABC", Request(f, UCPROG1TransactionInfo.MakeTransaction("", UCPROG1CMD.NULL, "ABC", "ABC")).CmdResponseData);
				Assert.Equal("+", Request(f, UCPROG1TransactionInfo.MakeTransaction("", UCPROG1CMD.RADIO_OUT)).CmdResponseData);
				// Shows how each command becomes wire text: TAG with value X1 becomes TAG=X1, NULL
				// sends its text unchanged, and RADIO_OUT becomes *!A. Only that one-character
				// reply is logged with a HEX form.
				Assert.Equal(new[] { "ID", "TAG=X1", "ABC", "*!A" }, m_Requests);
				Assert.Equal(new[] { "Write: ID\r", "Read : " + longReply + "<CR>", "Write: TAG=X1\r", "Read : TAG=X1<CR>",
					"Write: ABC\r", "Read : ABC<CR>", "Write: *!A\r", "Read : +<CR> (HEX=2B)" }, m_Log);
			}
		}

		[Fact]
		public void TempGetCollectsItsLinesIntoOneResponse()
		{
			// 128 numbers joined by CR make 403 bytes; FrameReply adds a final CR, giving 404
			// bytes in seven reports. The single request TEMPGET,64 gets the whole text, and the
			// response keeps the inner CRs.
			string lines = string.Join("\r", Enumerable.Range(1, 128));
			using (DtmFixture f = Fixture("A1", r => lines))
			{
				Assert.True(f.Dtm.CommModule.ConnectRequest());
				UCPROG1TransactionInfo info = Request(f, UCPROG1TransactionInfo.MakeTransaction("", UCPROG1CMD.TEMP_GET));
				Assert.Equal(COMMUNICATION_ERROR.NONE, info.CommError);
				Assert.Equal(lines, info.CmdResponseData);
				Assert.Equal("TEMPGET,64", m_Requests.Single());
				Assert.Contains("128<CR>", m_Log);
			}
		}

		[Fact]
		public void ErrorsEndAsAbortsAfterTheRetriesAndAnAnsweredRetrySucceeds()
		{
			using (DtmFixture f = Fixture("A1", r => r))
			{
				Assert.True(f.Dtm.CommModule.ConnectRequest());
				// Three failure kinds: one report of length 0 (logged "<no response>"), a report
				// with code 0xFF and payload byte 3 ("RF Errorcode 3"), and no report at all (read
				// timeout). Each one ends as USER_ABORT.
				SimulatedAdapter.ReplyFunction = r => SimulatedAdapter.FrameReply("", 1);
				Assert.Equal(COMMUNICATION_ERROR.USER_ABORT, Request(f, UCPROG1TransactionInfo.MakeTransaction("", UCPROG1CMD.ID)).CommError);
				SimulatedAdapter.ReplyFunction = r => new[] { new byte[] { 0, 1, 1, 1, 0xFF, 3 } };
				Assert.Equal(COMMUNICATION_ERROR.USER_ABORT, Request(f, UCPROG1TransactionInfo.MakeTransaction("", UCPROG1CMD.ID)).CommError);
				SimulatedAdapter.ReplyFunction = r => new byte[0][];
				Assert.Equal(COMMUNICATION_ERROR.USER_ABORT, Request(f, UCPROG1TransactionInfo.MakeTransaction("", UCPROG1CMD.ID)).CommError);
				Assert.Equal(new[] { "<no response>", "RF Errorcode 3", "USB ERROR: WaitTimedOut" },
					m_Log.Where(l => l.StartsWith("Read")).Select(l => l.Substring(7)).Distinct());
				// Across the three failed transactions, ID is written six times in total.
				Assert.Equal(6, m_Log.Count(l => l == "Write: ID\r"));
				int attempts = 0;
				// attempts counts calls: the first call gets an empty reply and later calls get
				// 4711, so a retry succeeds.
				SimulatedAdapter.ReplyFunction = r => SimulatedAdapter.FrameReply(attempts++ == 0 ? "" : "4711", 1);
				UCPROG1TransactionInfo retried = Request(f, UCPROG1TransactionInfo.MakeTransaction("", UCPROG1CMD.ID));
				Assert.Equal(new object[] { COMMUNICATION_ERROR.NONE, "4711" }, new object[] { retried.CommError, retried.CmdResponseData });
				// The length byte 9 claims more payload than the single byte present; this also
				// ends as an abort.
				SimulatedAdapter.ReplyFunction = r => new[] { new byte[] { 0, 1, 1, 9, 0, 65 } };
				Assert.Equal(COMMUNICATION_ERROR.USER_ABORT, Request(f, UCPROG1TransactionInfo.MakeTransaction("", UCPROG1CMD.ID)).CommError);
			}
			// With USBRetryCount set to "3", one unanswered transaction in a new fixture writes ID
			// exactly three times.
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(CREGBASE))
				key.SetValue("USBRetryCount", "3");
			try
			{
				using (DtmFixture f = Fixture("A1", r => ""))
				{
					// m_Log still holds entries from the first fixture, so it is cleared before
					// counting.
					m_Log.Clear();
					Assert.True(f.Dtm.CommModule.ConnectRequest());
					Request(f, UCPROG1TransactionInfo.MakeTransaction("", UCPROG1CMD.ID));
					Assert.Equal(3, m_Log.Count(l => l == "Write: ID\r"));
				}
			}
			finally
			{
				Registry.CurrentUser.DeleteSubKeyTree(CREGBASE);
			}
		}

		[Fact]
		public void CommunicationActiveWindowCountsDownAndCancelAborts()
		{
			using (DtmFixture f = Fixture("A1", r => r))
			{
				Assert.True(f.Dtm.CommModule.ConnectRequest());
				SimulatedAdapter.ReplyFunction = r => new byte[0][];
				// The 11000 ms timeout lets the window label reach "11 sec"; for -1 the label is
				// not checked. In both cases Cancel ends the transaction as USER_ABORT. The
				// adapter sends no reports, so the transaction keeps waiting until cancelled.
				foreach (int timeout in new[] { 11000, -1 })
				{
					UCPROG1TransactionInfo info = UCPROG1TransactionInfo.MakeTransaction("", UCPROG1CMD.RD, "", null, timeout);
					ManualResetEvent done = Place(f, info);
					Form form = WaitForForm("frmCommunicationActive");
					Assert.Equal("Communication active - UC-PROG1-USB", (string)form.Invoke(new Func<string>(() => form.Text)));
					if (timeout > 0)
						DtmFixture.WaitFor(() => Text(form, "lblRetries") == "11 sec");
					form.Invoke(new Action(() => ((Button)form.Controls["btCancel"]).PerformClick()));
					Assert.True(done.WaitOne(30000));
					Assert.Equal(COMMUNICATION_ERROR.USER_ABORT, info.CommError);
					DtmFixture.WaitFor(() => form.IsDisposed);
				}
			}
		}

		/// <summary>A child device DTM connected on the channel, as the example frame plays it.</summary>
		private static ChildDtm Child(DtmFixture f, string deviceType, List<string> frames)
		{
			// The order matters for these tests: environment first, then the frame subscription,
			// then the channel's ValidateAddChild and the frame's child list, and Connect last.
			ChildDtm child = new ChildDtm(f.Dtm.Channels[0]);
			child.Environment("Child", f.Frame);
			child.FrameReceived += x => { lock (frames) frames.Add(x); };
			Assert.True(f.Dtm.Channels[0].ValidateAddChild("Child"));
			f.Frame.Children.Add("Child");
			Assert.True(child.Connect(deviceType));
			return child;
		}

		[Fact]
		public void ChannelConnectsAChildExchangesDataAndRefusesASecondOne()
		{
			List<string> frames = new List<string>();
			using (DtmFixture f = Fixture("A1", r => r == "ID" ? "4711" : r))
			{
				ChildDtm child = Child(f, "", frames);
				DtmFixture.WaitFor(() => frames.Count == 1);
				// Connecting a child sends NOP first, and the first frame carries a non-empty
				// communication reference.
				Assert.Contains("<ConnectResponse communicationReference=\"" + child.CommModule.CommunicationReference + "\"/>", frames[0]);
				Assert.NotEqual("", child.CommModule.CommunicationReference);
				Assert.Equal("NOP", m_Requests[0]);

				Assert.True(child.Send(UCPROG1TransactionInfo.MakeTransaction(child.CommModule.CommunicationReference, UCPROG1CMD.ID)));
				DtmFixture.WaitFor(() => frames.Count == 2);
				Assert.Contains("<DataExchangeResponse communicationReference=\"" + child.CommModule.CommunicationReference + "\" cmd=\"ID\" cmdresponsedata=\"4711\"/>", frames[1]);
				// While a child is connected, the channel refuses a second one.
				Assert.False(f.Dtm.Channels[0].ValidateAddChild("Child2"));

				Assert.True(child.Disconnect());
				// Disconnect sends QUIT, and the third frame is the DisconnectResponse.
				Assert.Contains("<DisconnectResponse communicationReference=", frames[2]);
				Assert.Equal("QUIT", m_Requests.Last());
			}
		}

		[Fact]
		public void ChannelSendsLowerCaseForAUdcAndFailsWithoutAdapter()
		{
			List<string> frames = new List<string>();
			using (DtmFixture f = Fixture("A1", r => r))
			{
				ChildDtm child = Child(f, "UDC", frames);
				DtmFixture.WaitFor(() => frames.Count == 1);
				child.Send(UCPROG1TransactionInfo.MakeTransaction(child.CommModule.CommunicationReference, UCPROG1CMD.ID));
				DtmFixture.WaitFor(() => frames.Count == 2);
				// For device type UDC, the same commands go out in lower case.
				Assert.Equal(new[] { "nop", "id" }, m_Requests);
			}
			using (DtmFixture f = Fixture("", r => r))
			{
				ChildDtm child = Child(f, "", frames);
				// Without an adapter, the connect frame reports noConnection and the reference
				// stays empty.
				Assert.Contains("<fdt:CommunicationError communicationError=\"noConnection\"/>", frames.Last());
				Assert.Equal("", child.CommModule.CommunicationReference);
			}
		}

		[Fact]
		public void ConnectWindowOpensWhileTheCheckGetsNoReplyAndCancelFailsTheConnect()
		{
			List<string> frames = new List<string>();
			// Every reply is empty, so the connection check never gets an answer. At least four
			// requests have gone out by the time frmConnect is visible.
			using (DtmFixture f = Fixture("A1", r => ""))
			{
				Child(f, "", frames);
				Form form = WaitForForm("frmConnect");
				Assert.True(m_Requests.Count >= 4);
				Assert.Equal("Connecting - UC-PROG1-USB", (string)form.Invoke(new Func<string>(() => form.Text)));
				// The label shows "Waiting: " followed by a number; Cancel then fails the connect
				// with a noConnection frame.
				DtmFixture.WaitFor(() => System.Text.RegularExpressions.Regex.IsMatch(Text(form, "lblRetries"), @"^Waiting: \d+$"));
				form.Invoke(new Action(() => ((Button)form.Controls["btCancel"]).PerformClick()));
				DtmFixture.WaitFor(() => frames.Count == 1);
				Assert.Contains("<fdt:CommunicationError communicationError=\"noConnection\"/>", frames[0]);
				DtmFixture.WaitFor(() => form.IsDisposed || !form.Visible);
			}
		}
	}
}
