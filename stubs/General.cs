// Stand-in for the DTM framework's general helpers (SELBERO.DTM.General: BaseClass, ToolFunctions):
// the members this project calls, written from its callers. Not the real framework.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using Microsoft.Win32;
using CWGenericBase;

namespace SELBERO.DTM.General
{
	public abstract class BaseClass : IDisposable
	{
		protected BaseClass(CWTracer tracer)
		{
			Tracer = tracer ?? new CWTracer();
		}

		public CWTracer Tracer { get; private set; }
		public bool IsDisposed { get; private set; }

		public void Dispose()
		{
			if (!IsDisposed)
				IsDisposed = Dispose(true);
		}

		protected virtual bool Dispose(bool disposing) { return true; }
	}

	public static class ToolFunctions
	{
		/// <summary>An integer from text; 0 for text that holds none.</summary>
		public static int ToInt(string text)
		{
			int value;
			return int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
		}

		public static int HexStringToInt(string text)
		{
			return Convert.ToInt32(text, 16);
		}

		public static int GetBit(byte value, int bit)
		{
			return (value >> bit) & 1;
		}

		/// <summary>The bits from first to last (inclusive), shifted down to bit 0.</summary>
		public static int GetBitRange(byte value, int first, int last)
		{
			return (value >> first) & ((1 << (last - first + 1)) - 1);
		}

		public static string ByteToString(byte[] data)
		{
			return Encoding.ASCII.GetString(data);
		}

		public static object GetRegValue(RegistryKey root, string path, string name, string def)
		{
			using (RegistryKey key = root.OpenSubKey(path))
				return key != null ? key.GetValue(name, def) : def;
		}

		/// <summary>
		/// Hands a file to the desktop to open (xdg-open where the shell has no file associations);
		/// false when it is missing or cannot be handed on.
		/// </summary>
		public static bool RunShellExecute(string file)
		{
			bool bResult = File.Exists(file);
			if (bResult)
			{
				try
				{
					if (System.Environment.OSVersion.Platform == PlatformID.Unix)
						Process.Start(new ProcessStartInfo("xdg-open", "\"" + file + "\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
					else
						Process.Start(new ProcessStartInfo(file) { UseShellExecute = true });
				}
				catch (Exception)
				{
					bResult = false;
				}
			}
			return bResult;
		}

		public static string GetLabel(PacResource resource, string id)
		{
			return resource.GetLabel(id, "");
		}

		/// <summary>
		/// A form's label (keyed form.control), its %s1, %s2... replaced by the '|'-separated
		/// parameters; without parameters it stays a template.
		/// </summary>
		public static string GetLabel(PacResource resource, string formId, string ctrlId, string def, string param, bool bFlag)
		{
			string text = resource.GetLabel(formId != "" ? formId + "." + ctrlId : ctrlId, def);
			string[] parts = param != "" ? param.Split('|') : new string[0];
			for (int i = parts.Length; i > 0; i--)
				text = text.Replace("%s" + i, parts[i - 1]);
			return text;
		}

		public static void ShowErrorMessage(CWBaseDTM dtm, string labelId, string param)
		{
			dtm.Events.OnErrorMessage(GetLabel(dtm.Resource, "", labelId, labelId, param, false));
		}
	}
}
