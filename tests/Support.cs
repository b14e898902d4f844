using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Jigfdt.Fdt100;
using SELBERO.DTM.UCPROG1;
using SELBERO.DTM.USB;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UCPROG1Tests
{
	/// <summary>The frame's side for a test: records every event.</summary>
	public class RecordingFrame : IFdtContainer
	{
		public readonly List<string> Errors = new List<string>();
		public readonly List<string> States = new List<string>();
		public readonly List<string> Finished = new List<string>();
		public readonly List<string> Parameters = new List<string>();
		public readonly List<string> Children = new List<string>();

		/// <summary>
		/// Each list is locked on itself so callbacks arriving on different threads cannot corrupt
		/// it.
		/// </summary>
		public void OnErrorMessage(string systemTag, string errorMessage) { lock (Errors) Errors.Add(errorMessage); }
		public void OnInvokedFunctionFinished(string invokeId, bool success) { lock (Finished) Finished.Add(invokeId + "=" + success); }
		public void OnOnlineStateChanged(string systemTag, string onlineState) { lock (States) States.Add(onlineState); }
		public void OnParameterChanged(string systemTag, string name, string value) { lock (Parameters) Parameters.Add(name + "=" + value); }

		public bool GetChildNodes(string systemTag, string channelPath, out string[] childNodes)
		{
			// Returns a copy of Children and always reports success.
			childNodes = Children.ToArray();
			return true;
		}
	}

	/// <summary>A DTM instance as the frame creates it, on simulated adapters.</summary>
	public class DtmFixture : IDisposable
	{
		public readonly RecordingFrame Frame = new RecordingFrame();
		public readonly DtmMain Dtm;

		public DtmFixture(string devices, Func<string, string> replies = null)
		{
			Environment.SetEnvironmentVariable("UCPROG1_SIM_DEVICES", devices);
			// Clears any reply list left by an earlier test, so replies come only from
			// ReplyFunction.
			Environment.SetEnvironmentVariable("UCPROG1_SIM_REPLIES", null);
			// The test's string answer is framed into byte arrays by FrameReply; a null replies
			// argument leaves the simulator's default behaviour.
			SimulatedAdapter.ReplyFunction = replies == null ? null : (Func<string, byte[][]>)(r => SimulatedAdapter.FrameReply(replies(r), 1));
			Dtm = new DtmMain();
			Dtm.Environment("DTM", Frame);
			// The frame is handed over first, and a failed InitNew fails the test in the
			// constructor.
			Assert.True(Dtm.InitNew("UC-PROG1-USB"));
		}

		public SELBERO.DTM.BusinessObject.BaseBo Bo { get { return (SELBERO.DTM.BusinessObject.BaseBo)Dtm.BOModule; } }

		public string Value(VAR var) { return Bo.GetObject(CWBaseDefinitions.DATASET.DATASET_DEFAULT, (int)var).String; }

		public void Dispose()
		{
			Dtm.Dispose();
			// Resets the static reply function so the next fixture starts clean.
			SimulatedAdapter.ReplyFunction = null;
		}

		/// <summary>Waits until the condition holds, at most ten seconds unless told otherwise.</summary>
		public static void WaitFor(Func<bool> condition, int seconds = 10)
		{
			// Polls every 50 ms, so the default of 10 seconds gives 200 checks; the assert
			// evaluates the condition once more, so a success after the last check still passes.
			for (int i = 0; i < seconds * 20 && !condition(); i++)
				Thread.Sleep(50);
			Assert.True(condition());
		}

		public static XElement Xml(string xml) { return XDocument.Parse(xml).Root; }
	}
}
