/*
 * Converts a mode reply, "PT1,w,d,c" or "MXN,m,n", into a mode variable plus the numeric fields of
 * that mode, and formats them back. The six variable ids are stored in the order of the CVARIND
 * constants, so index 0 is the mode and indices 1 to 5 are the PT1 and MXN fields. Mode 1 is PT1,
 * mode 2 is MXN, and any other value is written as "NONE".
 */
using System;
using System.Runtime.InteropServices;

using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.UCPROG1;
using SELBERO.DTM.General;

namespace SELBERO.DTM.Cmds
{
	[ComVisible(false)]
	public class UCPROG1EMCmd : UCPROG1BaseCmd
	{
		const int CVARIND_EM = 0;
		const int CVARIND_PT1_W = 1;
		const int CVARIND_PT1_D = 2;
		const int CVARIND_PT1_C = 3;
		const int CVARIND_MXN_M = 4;
		const int CVARIND_MXN_N = 5;

		/// <summary>
		/// The var_pt1_s argument fills the CVARIND_PT1_C slot.
		/// </summary>
		public UCPROG1EMCmd(BaseBo bo, UCPROG1CMD cmd, int var, int var_pt1_w, int var_pt1_d, int var_pt1_s, int var_mxn_m, int var_mxn_n)
			: base(bo, cmd, var, var_pt1_w, var_pt1_d, var_pt1_s, var_mxn_m, var_mxn_n)
		{
		}

		/// <summary>
		/// The first field is upper-cased, so "mxn,4,2" sets mode 2, M to 4 and N to 2. Any other
		/// keyword, "NONE" included, sets mode 0 and leaves the five field variables as they were.
		/// The method returns true in every case.
		/// </summary>
		protected override bool SetCmdData(string data)
		{
			bool final =false;
			int emmode = 0;
			final = true;
			string comm;

			comm = UCPROG1ToolFunctions.NextString(ref data, ",").ToUpper();
			switch(comm)
			{
				case "PT1":
				{
					emmode = 1;
					Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[CVARIND_PT1_W]).Value = ToolFunctions.ToInt(UCPROG1ToolFunctions.NextString(ref data, ","));
					Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[CVARIND_PT1_D]).Value = ToolFunctions.ToInt(UCPROG1ToolFunctions.NextString(ref data, ","));
					Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[CVARIND_PT1_C]).Value = ToolFunctions.ToInt(UCPROG1ToolFunctions.NextString(ref data, ","));
				}
					break;
				case "MXN":
				{
					emmode = 2;
					Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[CVARIND_MXN_M]).Value = ToolFunctions.ToInt(UCPROG1ToolFunctions.NextString(ref data, ","));
					Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[CVARIND_MXN_N]).Value = ToolFunctions.ToInt(UCPROG1ToolFunctions.NextString(ref data, ","));
				}
					break;
			}
			Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[CVARIND_EM]).Value = emmode;
			
			return final;
		}

		protected override string GetCmdData()
		{
			string data = "";
			// Only the fields of the current mode are sent, and the other mode's variables are
			// ignored.
			int emmode = Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[CVARIND_EM]).Int;

			switch(emmode)
			{
				case 1:
					data = "PT1," + Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[CVARIND_PT1_W]).String + "," + Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[CVARIND_PT1_D]).String + "," + Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[CVARIND_PT1_C]).String;
					break;
				case 2:
					data = "MXN," + Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[CVARIND_MXN_M]).String + "," + Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[CVARIND_MXN_N]).String;
					break;
				default:
					data = "NONE";
					break;
			}
			return data;
		}
		
	}
}
