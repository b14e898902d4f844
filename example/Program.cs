// The host's part: a small FDT frame application that loads the UC-PROG1-USB DTM as a frame would,
// prints what it answers and every frame event, and plays one child device DTM on its UC-PROG1
// channel. Commands come from standard input; the first argument names the project file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using CWBaseDefinitions;
using CWGenericBase;
using Jigfdt.Fdt100;
using SELBERO.BaseUI.Container;
using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.UCPROG1;

namespace UCPROG1Frame
{
	/// <summary>The frame's callbacks: prints each event and keeps the children of the channel.</summary>
	public class Frame : IFdtContainer
	{
		/// <summary>
		/// Tags of the children the frame reports for a channel. It is shared between threads, so
		/// every read and write locks on the list itself. Program adds the child's tag before
		/// connecting and removes it once the child has no communication reference.
		/// </summary>
		public readonly List<string> Children = new List<string>();

		public void OnErrorMessage(string systemTag, string errorMessage)
		{
			Console.WriteLine("[{0}] error message: {1}", systemTag, errorMessage);
		}

		public void OnInvokedFunctionFinished(string invokeId, bool success)
		{
			Console.WriteLine("function {0} finished: {1}", invokeId, success);
		}

		public void OnOnlineStateChanged(string systemTag, string onlineState)
		{
			Console.WriteLine("[{0}] state: {1}", systemTag, onlineState);
		}

		public void OnParameterChanged(string systemTag, string parameterName, string value)
		{
			Console.WriteLine("[{0}] parameter changed: {1}={2}", systemTag, parameterName, value);
		}

		/// <summary>
		/// Ignores systemTag and channelPath, so every channel is given the same list. It hands out
		/// a copy taken under the lock, so later changes don't alter an array already returned. It
		/// always reports success.
		/// </summary>
		public bool GetChildNodes(string systemTag, string channelPath, out string[] childNodes)
		{
			lock (Children) childNodes = Children.ToArray();
			return true;
		}
	}

	/// <summary>One child device DTM on the channel, using the protocol library's converter.</summary>
	public class ChildDtm : CWBaseDTM, IFdtCommunicationEvents
	{
		/// <summary>
		/// Transactions sent and not yet answered, keyed by invoke id. Send adds an entry and
		/// OnTransactionResponse takes it out. The dictionary is locked because responses can
		/// arrive on another thread.
		/// </summary>
		private Dictionary<string, UCPROG1TransactionInfo> m_Pending = new Dictionary<string, UCPROG1TransactionInfo>();
		private CWChannel m_Channel;
		private UCPROG1XMLConverter m_Converter;
		/// <summary>
		/// Counter behind NextInvokeId. Connect, disconnect and transaction requests all draw from
		/// it, so no two requests of this child share an id.
		/// </summary>
		private int m_InvokeId;

		public ChildDtm(CWChannel channel)
		{
			m_Channel = channel;
			// The child gets its own business object, whose data folder comes from the DtmDataPath
			// override below.
			InitializeComponents(new ChildComm(this), new BaseBo(DtmDataPath));
		}

		/// <summary>A device DTM has its own data; the child's labels lie in childdata/.</summary>
		public override string DtmDataPath
		{
			// Points to the childdata folder next to the assembly of the runtime type.
			get { return Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), "childdata"); }
		}

		/// <summary>Called with each frame that comes back.</summary>
		public event Action<string> FrameReceived;

		/// <summary>Called with each transaction whose response has arrived.</summary>
		public event Action<UCPROG1TransactionInfo> Response;

		public bool Connect(string deviceType)
		{
			// A new converter is built on every connect, for the given device type. It must exist
			// before the connect response arrives, because OnConnectResponse uses it. Send also
			// depends on it, so Send only works after Connect.
			m_Converter = new UCPROG1XMLConverter(deviceType);
			m_Converter.CommModule = CommModule;
			// The return value only says whether the channel took the request. The actual answer
			// comes later through OnConnectResponse.
			return m_Channel.ConnectRequest(this, NextInvokeId(), UCPROG1Consts.CPROTID_UCPROG1, m_Converter.ConnectRequest());
		}

		public bool Disconnect()
		{
			return m_Channel.DisconnectRequest(NextInvokeId(), CommModule.CommunicationReference);
		}

		public bool Send(UCPROG1TransactionInfo info)
		{
			// The transaction is registered under its new id before it is sent, so a fast response
			// on another thread still finds it.
			info.InvokeID = NextInvokeId();
			lock (m_Pending) m_Pending[info.InvokeID] = info;
			// Short-circuit: the channel request is made only if the converter managed to fill
			// FieldbusFrameRequest.
			return m_Converter.ConvertTransactionRequest(info) && m_Channel.TransactionRequest(info.InvokeID, info.FieldbusFrameRequest);
		}

		private string NextInvokeId()
		{
			// Ids run "1", "2", "3" and so on, because the counter starts at 0 and each call
			// increments it atomically.
			return Interlocked.Increment(ref m_InvokeId).ToString();
		}

		public void OnConnectResponse(string invokeId, string response)
		{
			string commRef = "";
			// The reference is stored only if the converter accepts the response; otherwise it
			// stays unchanged. This happens before Received, so OnChildFrame already sees the new
			// reference.
			if (m_Converter.ConvertIFdtCommunicationEvent_OnConnectResponse(response, ref commRef))
				CommModule.CommunicationReference = commRef;
			Received(response);
		}

		public void OnDisconnectResponse(string invokeId, string response)
		{
			// The reference is cleared before Received, so OnChildFrame removes the child from the
			// topology and NeedConnection refuses further sends.
			CommModule.CommunicationReference = "";
			Received(response);
		}

		public void OnTransactionResponse(string invokeId, string response)
		{
			UCPROG1TransactionInfo info;
			// The entry is looked up and removed in one locked step. An unknown id leaves info
			// null: the raw frame is still printed, but there is no decoding and no Response
			// event.
			lock (m_Pending)
			{
				if (m_Pending.TryGetValue(invokeId, out info))
					m_Pending.Remove(invokeId);
			}
			Received(response);
			if (info != null)
			{
				// The raw response is put on the transaction so the converter can decode it. Only
				// then do subscribers, such as Validate's handler, see the transaction.
				info.FieldbusFrameResponse = response;
				m_Converter.ConvertIFdtCommunicationEvent_OnTransactionResponse(info);
				if (Response != null)
					Response(info);
			}
		}

		private void Received(string response)
		{
			if (FrameReceived != null)
				FrameReceived(response);
		}

		/// <summary>The child's communication goes through the channel.</summary>
		private class ChildComm : CWBaseComm
		{
			/// <summary>
			/// DisconnectRequest, when raised through the base communication module, is routed to
			/// the child's Disconnect, so it goes over the channel.
			/// </summary>
			private ChildDtm m_Child;

			public ChildComm(ChildDtm child) { m_Child = child; }

			public override bool DisconnectRequest() { return m_Child.Disconnect(); }
		}
	}

	public class Program
	{
		/// <summary>
		/// The child's system tag and also its name in the frame's child list.
		/// </summary>
		private const string CCHILD_TAG = "Child";
		private Frame m_Frame = new Frame();
		private DtmMain m_Dtm;
		private CWChannel m_Channel;
		private ChildDtm m_Child;

		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.WriteLine("usage: UCPROG1Frame.exe PROJECTFILE");
				return 1;
			}
			// Exit code 0 only when Run gets through setup and the command loop.
			int toret = new Program().Run(args[0], Console.In) ? 0 : 1;
			// A window the DTM still shows (such as the connect window) runs on a foreground thread of its own.
			Environment.Exit(toret);
			// Never reached after Environment.Exit, but the compiler requires a return.
			return toret;
		}

		public bool Run(string projectFile, TextReader input)
		{
			m_Dtm = new DtmMain();
			// The DTM receives its system tag and the frame callbacks before any other call.
			m_Dtm.Environment("UCPROG1", m_Frame);
			// The first DeviceType of the information document is the one created. If there is
			// none, or InitNew fails, Run returns false and the exit code is 1.
			XElement type = XDocument.Parse(m_Dtm.GetInformation()).Descendants("DeviceType").FirstOrDefault();
			if (type == null || !m_Dtm.InitNew((string)type.Attribute("name")))
			{
				Console.WriteLine("the DTM has no device type that can be created");
				return false;
			}
			Console.WriteLine("created {0}", (string)type.Attribute("name"));
			// Without a project file the variables keep their defaults. SaveProject still writes
			// the file at the end, so it exists on the next run.
			if (File.Exists(projectFile))
				((BaseBo)m_Dtm.BOModule).LoadPersistentData(LoadProject(projectFile));
			m_Channel = m_Dtm.Channels[0];
			// The child talks to the DTM's first channel and reports to the same frame under its
			// own tag.
			m_Child = new ChildDtm(m_Channel);
			m_Child.Environment(CCHILD_TAG, m_Frame);
			m_Child.FrameReceived += OnChildFrame;

			Console.Write("> ");
			string line;
			// The loop ends on end of input or on a line that reads "quit" after trimming.
			while ((line = input.ReadLine()) != null && line.Trim() != "quit")
			{
				// Splits at the first space. For example, "send READ:500 01 02" gives the command
				// "send" and the argument "READ:500 01 02".
				string[] parts = line.Trim().Split(new[] { ' ' }, 2);
				string arg = parts.Length > 1 ? parts[1].Trim() : "";
				try
				{
					Execute(parts[0], arg);
				}
				catch (Exception ex)
				{
					Console.WriteLine("error: {0}", ex.Message);
				}
				Console.Write("> ");
			}
			// Saved before Dispose, while the business object can still be read.
			SaveProject(projectFile, ((BaseBo)m_Dtm.BOModule).SavePersistentData());
			m_Dtm.Dispose();
			return true;
		}

		/// <summary>Prints a frame that came back; a child that is not connected leaves the topology.</summary>
		private void OnChildFrame(string frame)
		{
			Console.WriteLine("frame:\n{0}", frame);
			// An empty reference follows a disconnect or a refused connect. Remove does nothing if
			// the tag is already gone.
			if (m_Child.CommModule.CommunicationReference == "")
				lock (m_Frame.Children) m_Frame.Children.Remove(CCHILD_TAG);
		}

		private void Execute(string command, string arg)
		{
			int id;
			switch (command)
			{
				// An empty line is ignored.
				case "":
					break;
				case "info":
					Console.WriteLine(m_Dtm.GetInformation());
					break;
				case "params":
					Console.WriteLine(m_Dtm.GetParameters());
					break;
				case "functions":
					Console.WriteLine(m_Dtm.GetFunctions(""));
					break;
				case "invoke":
					if (NeedId(arg, out id))
						Console.WriteLine("invoke {0}: {1}", id, m_Dtm.InvokeFunctionRequest(id.ToString(), id));
					break;
				case "doc":
					if (NeedId(arg, out id))
						Console.WriteLine(m_Dtm.GetDocumentation(id) is string doc && doc != "" ? doc : "function " + id + " has no documentation");
					break;
				case "tag":
					if (arg == "")
						Console.WriteLine("a tag text is missing");
					else
						Console.WriteLine("set tag: {0}", m_Dtm.SetParameters("", "<FDT xmlns=\"x-schema:DTMParameterSchema.xml\" " +
							"xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"><DtmDevice fdt:tag=\"" + SecurityElement.Escape(arg) + "\"/></FDT>"));
					break;
				case "open":
					if (NeedId(arg, out id))
						Open(id);
					break;
				case "connect":
					Connect(arg);
					break;
				case "send":
					if (NeedConnection())
						Send(arg);
					break;
				case "validate":
					if (NeedConnection())
						Validate(arg);
					break;
				case "disconnect":
					// Not guarded by NeedConnection, so it is also sent when the child has no
					// reference.
					Console.WriteLine("disconnect: {0}", m_Child.Disconnect());
					break;
				default:
					Console.WriteLine("unknown command '{0}'; commands: info, params, functions, invoke ID, doc ID, tag TEXT, open ID, " +
						"connect [deviceType], send CMD[:TIMEOUT] [DATA], validate ID[|ID...], disconnect, quit", command);
					break;
			}
		}

		private static bool NeedId(string arg, out int id)
		{
			// Empty or non-numeric text fails; negative numbers pass.
			bool bResult = int.TryParse(arg, out id);
			if (!bResult)
				Console.WriteLine("a function id is missing");
			return bResult;
		}

		private bool NeedConnection()
		{
			// A non-empty communication reference, set by OnConnectResponse, is the only sign of a
			// connection.
			bool bResult = m_Child.CommModule.CommunicationReference != "";
			if (!bResult)
				Console.WriteLine("the child is not connected; connect first");
			return bResult;
		}

		/// <summary>The window class of a function: the one with the ProgId the function names; null when none.</summary>
		public static Type WindowType(DtmMain dtm, int functionId, out string name)
		{
			// Picks the Function element whose id attribute equals functionId. If none matches,
			// progId and name stay "" and the method returns null.
			XElement function = XDocument.Parse(dtm.GetFunctions("")).Descendants("Function").FirstOrDefault(f => (int)f.Attribute("id") == functionId);
			string progId = function != null ? (string)function.Attribute("progId") : "";
			name = function != null ? (string)function.Attribute("name") : "";
			// Searches every type in DtmMain's assembly for a ProgId attribute whose value equals
			// the function's progId.
			return progId == "" ? null : typeof(DtmMain).Assembly.GetTypes().FirstOrDefault(t => t.GetCustomAttributes(typeof(System.Runtime.InteropServices.ProgIdAttribute), false)
				.Cast<System.Runtime.InteropServices.ProgIdAttribute>().Any(a => a.Value == progId));
		}

		/// <summary>Creates the window of a type, hands its control the DTM and shows it.</summary>
		public static Form ShowWindow(Type type, string name, DtmMain dtm)
		{
			// The type must derive from FDTBaseContainerControl; otherwise the cast throws.
			FDTBaseContainerControl control = (FDTBaseContainerControl)Activator.CreateInstance(type);
			// The client size is taken from the control's own size before docking makes it fill
			// the form.
			Form form = new Form { Text = name, ClientSize = control.Size };
			control.Dock = DockStyle.Fill;
			form.Controls.Add(control);
			// Init runs once the control sits on the form, and before the form is shown.
			control.Init(dtm);
			form.Show();
			return form;
		}

		/// <summary>Shows the window of the function's ProgId on a thread of its own.</summary>
		private void Open(int functionId)
		{
			string name;
			Type type = WindowType(m_Dtm, functionId, out name);
			if (type == null)
			{
				Console.WriteLine("function {0} has no window", functionId);
				return;
			}
			// Windows Forms needs an STA thread with its own message loop, which Application.Run
			// provides until the form closes. As a background thread it does not keep the process
			// alive.
			Thread thread = new Thread(() => Application.Run(ShowWindow(type, name, m_Dtm)));
			thread.SetApartmentState(ApartmentState.STA);
			thread.IsBackground = true;
			thread.Start();
			Console.WriteLine("opened {0}", name);
		}

		private void Connect(string deviceType)
		{
			// The channel is asked before anything changes. The tag joins the frame's list before
			// connecting, so GetChildNodes already includes the child while the connect is in
			// progress.
			if (!m_Channel.ValidateAddChild(CCHILD_TAG))
			{
				Console.WriteLine("the channel refuses another child");
				return;
			}
			lock (m_Frame.Children) m_Frame.Children.Add(CCHILD_TAG);
			Console.WriteLine("connect: {0}", m_Child.Connect(deviceType));
		}

		/// <summary>send CMD[:TIMEOUT] [DATA]; without a timeout (0) the DTM takes its default.</summary>
		private void Send(string arg)
		{
			string[] parts = arg.Split(new[] { ' ' }, 2);
			// "READ:500 01 02" gives the command READ, a timeout of 500 and the data "01 02".
			// Parsing ignores case, and, as Enum.TryParse does, it also accepts a number.
			string[] command = parts[0].Split(new[] { ':' }, 2);
			UCPROG1CMD cmd;
			int timeout = 0;
			if (!Enum.TryParse(command[0], true, out cmd) || command[0] == "")
			{
				Console.WriteLine("unknown command '{0}'", command[0]);
				return;
			}
			if (command.Length > 1 && !int.TryParse(command[1], out timeout))
			{
				Console.WriteLine("the timeout '{0}' is no number of milliseconds", command[1]);
				return;
			}
			// The data is null when nothing follows the command.
			UCPROG1TransactionInfo info = UCPROG1TransactionInfo.MakeTransaction(m_Child.CommModule.CommunicationReference, cmd, "", parts.Length > 1 ? parts[1] : null, timeout);
			Console.WriteLine("send: {0}", m_Child.Send(info));
		}

		/// <summary>Runs the connect validator's transactions over the channel and ends its block.</summary>
		private void Validate(string deviceIds)
		{
			if (deviceIds == "")
			{
				Console.WriteLine("a device id is missing");
				return;
			}
			// The last argument tells whether several ids were given; for example, "3|7" gives
			// true.
			UCPROG1ConnectValidator validator = new UCPROG1ConnectValidator(m_Child, deviceIds, "MsgDeviceInvalid", deviceIds.Contains("|"));
			validator.ValidateFinished += success => Console.WriteLine("validate: {0}", success);
			TransactionQueue queue = validator.GetValidationTransactions();
			// The count is taken before sending, so each response can count down toward the end of
			// the block.
			int count = queue.Count;
			// Declared first so the lambda can refer to itself and unsubscribe.
			Action<UCPROG1TransactionInfo> onResponse = null;
			onResponse = info =>
			{
				((ITransactionCallback)validator).OnTransactionResponse(info);
				// Interlocked, because responses can arrive on other threads. When the count
				// reaches zero, the handler detaches and the validator is told that its block has
				// ended.
				if (Interlocked.Decrement(ref count) == 0)
				{
					m_Child.Response -= onResponse;
					((ITransactionCallback)validator).OnTransactionBlockStateChange(new TransactionBlock(), TBLOCK_STATE.TBLOCK_STATE_END);
				}
			};
			m_Child.Response += onResponse;
			// Each queued transaction goes out through the child and registers in its pending
			// table.
			while (queue.Count > 0)
				Console.WriteLine("send: {0}", m_Child.Send((UCPROG1TransactionInfo)queue.Dequeue()));
		}

		private static Hashtable LoadProject(string file)
		{
			Hashtable dict = new Hashtable();
			foreach (string line in File.ReadAllLines(file))
			{
				// Splits at the first '='. "VarTag=a=b" gives the key VarTag and the value "a=b".
				// Lines with no '=', or with '=' first, are skipped, and a later duplicate key
				// overwrites an earlier one.
				int index = line.IndexOf('=');
				if (index > 0)
					dict[line.Substring(0, index)] = line.Substring(index + 1);
			}
			return dict;
		}

		private static void SaveProject(string file, Hashtable dict)
		{
			// Overwrites the file with keys in sorted order, one key=value per line; a null value
			// gives "key=".
			File.WriteAllLines(file, dict.Keys.Cast<string>().OrderBy(k => k).Select(k => k + "=" + dict[k]));
		}
	}
}
