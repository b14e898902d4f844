// Stand-in for the USB HID access layer and a simulated UC-PROG1 adapter (not the real HID library).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace SELBERO.DTM.USB
{
	/// <summary>Result of a raw read from a HID device.</summary>
	public class HidDeviceData
	{
		public enum ReadStatus { Success, WaitTimedOut, NotConnected }

		public HidDeviceData(ReadStatus status) : this(null, status) { }

		public HidDeviceData(byte[] data, ReadStatus status)
		{
			Data = data;
			Status = status;
		}

		public byte[] Data { get; private set; }
		public ReadStatus Status { get; private set; }
	}

	/// <summary>A HID report: its bytes and the status of the read that produced it.</summary>
	public class HidReport
	{
		public HidReport(HidDeviceData.ReadStatus status) : this(null, status) { }

		/// <summary>A report built from bytes (status Success).</summary>
		public HidReport(byte[] data) : this(data, HidDeviceData.ReadStatus.Success) { }

		public HidReport(byte[] data, HidDeviceData.ReadStatus status)
		{
			Data = data;
			ReadStatus = status;
		}

		public byte[] Data { get; private set; }
		public HidDeviceData.ReadStatus ReadStatus { get; private set; }
	}

	public enum DeviceMode { NonOverlappedTimeout }

	public enum ShareMode { Exclusive }

	public class HidDeviceAttributes
	{
		public HidDeviceAttributes(int vendorId, int productId, string version)
		{
			VendorId = vendorId;
			ProductId = productId;
			Version = version;
		}

		public int VendorId { get; private set; }
		public int ProductId { get; private set; }
		public string Version { get; private set; }
	}

	/// <summary>One attached HID device (here: a simulated UC-PROG1 adapter).</summary>
	public class HidDevice : IDisposable
	{
		private bool m_Exclusive;

		internal HidDevice(string serialNumber, string version)
		{
			SerialNumber = serialNumber;
			Attributes = new HidDeviceAttributes(SimulatedAdapter.VendorId, SimulatedAdapter.ProductId, version);
		}

		/// <summary>A second handle on the same device.</summary>
		protected HidDevice(HidDevice device)
		{
			if (device == null) { throw new ArgumentNullException("device"); }
			SerialNumber = device.SerialNumber;
			Attributes = device.Attributes;
		}

		public HidDeviceAttributes Attributes { get; private set; }
		public string SerialNumber { get; private set; }
		public bool IsOpen { get; private set; }

		/// <summary>Opens the device; IsOpen tells whether it worked (it fails when the adapter is
		/// no longer attached or another handle keeps it exclusively).</summary>
		public void OpenDevice(DeviceMode readMode, DeviceMode writeMode, ShareMode shareMode)
		{
			if (IsOpen) { return; }
			bool exclusive = shareMode == ShareMode.Exclusive;
			IsOpen = SimulatedAdapter.TryOpen(SerialNumber, exclusive);
			m_Exclusive = IsOpen && exclusive;
		}

		public void CloseDevice()
		{
			if (!IsOpen) { return; }
			IsOpen = false;
			SimulatedAdapter.Release(SerialNumber, m_Exclusive);
			m_Exclusive = false;
		}

		public void Dispose()
		{
			CloseDevice();
		}

		/// <summary>Writes one output report. False when the device is not open.</summary>
		public bool Write(byte[] report, int timeout)
		{
			if (!IsOpen || report == null) { return false; }
			SimulatedAdapter.Receive(SerialNumber, report);
			return true;
		}

		/// <summary>Reads one input report, waiting up to timeoutMs (less than 0: no limit, 0: no wait).</summary>
		public HidDeviceData Read(int timeoutMs)
		{
			if (!IsOpen) { return new HidDeviceData(HidDeviceData.ReadStatus.NotConnected); }
			return SimulatedAdapter.Take(SerialNumber, timeoutMs, () => IsOpen);
		}
	}

	public static class HidDevices
	{
		/// <summary>The attached devices with this vendor and product id.</summary>
		public static IEnumerable<HidDevice> Enumerate(int vendorId, int productId)
		{
			List<HidDevice> toret = new List<HidDevice>();
			if (vendorId != SimulatedAdapter.VendorId || productId != SimulatedAdapter.ProductId) { return toret; }
			foreach (KeyValuePair<string, string> item in SimulatedAdapter.Attached())
			{
				toret.Add(new HidDevice(item.Key, item.Value));
			}
			return toret;
		}
	}

	/// <summary>
	/// The simulated UC-PROG1 adapters. UCPROG1_SIM_DEVICES lists them ("serial[:version];..."),
	/// UCPROG1_SIM_REPLIES names the file with the replies ("request=reply", "\r" for a CR; the
	/// request alone: no answer).
	/// </summary>
	public static class SimulatedAdapter
	{
		public const int VendorId = 0x23A1;
		public const int ProductId = 0x0108;
		public const int ReportLength = 64;
		public const int MaxPayload = ReportLength - 5;

		/// <summary>Test hook: gives the input reports for a request text. Null: reply file, else echo.</summary>
		public static Func<string, byte[][]> ReplyFunction;

		private class State
		{
			public readonly Queue<byte[]> Input = new Queue<byte[]>();
			public readonly List<byte> Request = new List<byte>();
			public int OpenCount;
			public bool Exclusive;
		}

		private static readonly Dictionary<string, State> s_States = new Dictionary<string, State>();
		private static readonly Encoding s_Encoding = Encoding.GetEncoding(28591);

		/// <summary>Frames a reply text into 64-byte input reports: [0] 0, [1] count, [2] index from 1,
		/// [3] payload length, [4] code, payload from [5]. The text gets a closing CR; "" gives one
		/// report of length 0 without CR; null gives no report (no answer).</summary>
		public static byte[][] FrameReply(string reply, byte code)
		{
			if (reply == null) { return new byte[0][]; }
			byte[] payload = reply == "" ? new byte[0] : s_Encoding.GetBytes(reply + "\r");
			int count = Math.Max(1, (payload.Length + MaxPayload - 1) / MaxPayload);
			if (count > 255) { throw new ArgumentException("Reply too long for 255 reports", "reply"); }
			byte[][] toret = new byte[count][];
			for (int i = 0; i < count; i++)
			{
				int length = Math.Min(MaxPayload, payload.Length - i * MaxPayload);
				byte[] report = new byte[ReportLength];
				report[1] = (byte)count;
				report[2] = (byte)(i + 1);
				report[3] = (byte)length;
				report[4] = code;
				Array.Copy(payload, i * MaxPayload, report, 5, length);
				toret[i] = report;
			}
			return toret;
		}

		/// <summary>The adapters listed now in UCPROG1_SIM_DEVICES: serial and version.</summary>
		internal static List<KeyValuePair<string, string>> Attached()
		{
			List<KeyValuePair<string, string>> toret = new List<KeyValuePair<string, string>>();
			string list = Environment.GetEnvironmentVariable("UCPROG1_SIM_DEVICES") ?? "";
			foreach (string entry in list.Split(';'))
			{
				string item = entry.Trim();
				if (item == "") { continue; }
				int colon = item.IndexOf(':');
				string serial = colon < 0 ? item : item.Substring(0, colon).Trim();
				string version = colon < 0 ? "" : item.Substring(colon + 1).Trim();
				if (serial == "" || toret.Exists(p => p.Key == serial)) { continue; }
				toret.Add(new KeyValuePair<string, string>(serial, version));
			}
			return toret;
		}

		private static State GetState(string serial)
		{
			lock (s_States)
			{
				State state;
				if (!s_States.TryGetValue(serial, out state))
				{
					state = new State();
					s_States[serial] = state;
				}
				return state;
			}
		}

		internal static bool TryOpen(string serial, bool exclusive)
		{
			if (!Attached().Exists(p => p.Key == serial)) { return false; }
			State state = GetState(serial);
			lock (state)
			{
				if (state.Exclusive || (exclusive && state.OpenCount > 0)) { return false; }
				state.OpenCount++;
				state.Exclusive = exclusive;
				return true;
			}
		}

		internal static void Release(string serial, bool exclusive)
		{
			State state = GetState(serial);
			lock (state)
			{
				if (state.OpenCount > 0) { state.OpenCount--; }
				if (exclusive) { state.Exclusive = false; }
				Monitor.PulseAll(state);
			}
		}

		/// <summary>An output report arrives; once the last report of a request is in, the reply is queued.</summary>
		internal static void Receive(string serial, byte[] report)
		{
			if (report.Length < 5) { return; }
			State state = GetState(serial);
			string request;
			lock (state)
			{
				if (report[2] <= 1) { state.Request.Clear(); }
				int length = Math.Min(report[3], report.Length - 5);
				for (int i = 0; i < length; i++) { state.Request.Add(report[5 + i]); }
				if (report[2] < report[1]) { return; }
				int cr = state.Request.IndexOf(0x0D);
				byte[] text = state.Request.GetRange(0, cr < 0 ? state.Request.Count : cr).ToArray();
				state.Request.Clear();
				request = s_Encoding.GetString(text);
			}

			Func<string, byte[][]> function = ReplyFunction;
			byte[][] reply = function != null ? function(request) : FrameReply(ReplyFromFile(request), report[4]);

			lock (state)
			{
				if (reply != null)
				{
					foreach (byte[] item in reply)
					{
						if (item != null) { state.Input.Enqueue((byte[])item.Clone()); }
					}
				}
				Monitor.PulseAll(state);
			}
		}

		private static string ReplyFromFile(string request)
		{
			string path = Environment.GetEnvironmentVariable("UCPROG1_SIM_REPLIES");
			if (string.IsNullOrEmpty(path) || !File.Exists(path)) { return request; }
			string[] lines;
			try { lines = File.ReadAllLines(path); }
			catch (IOException) { return request; }
			catch (UnauthorizedAccessException) { return request; }
			foreach (string line in lines)
			{
				if (line == request) { return null; } // the request alone on its line: no answer
				int eq = line.IndexOf('=');
				if (eq < 0) { continue; }
				if (line.Substring(0, eq) == request)
				{
					return line.Substring(eq + 1).Replace("\\r", "\r");
				}
			}
			return request;
		}

		internal static HidDeviceData Take(string serial, int timeoutMs, Func<bool> isOpen)
		{
			State state = GetState(serial);
			DateTime end = timeoutMs < 0 ? DateTime.MaxValue : DateTime.UtcNow.AddMilliseconds(timeoutMs);
			lock (state)
			{
				while (true)
				{
					if (!isOpen()) { return new HidDeviceData(HidDeviceData.ReadStatus.NotConnected); }
					if (state.Input.Count > 0) { return new HidDeviceData(state.Input.Dequeue(), HidDeviceData.ReadStatus.Success); }
					if (timeoutMs < 0)
					{
						Monitor.Wait(state);
						continue;
					}
					TimeSpan left = end - DateTime.UtcNow;
					if (left <= TimeSpan.Zero) { return new HidDeviceData(HidDeviceData.ReadStatus.WaitTimedOut); }
					Monitor.Wait(state, left);
				}
			}
		}
	}
}
