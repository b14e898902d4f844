/*
 * Encodes a three-way mode with an on/off pair into one reply field and back. Mode 0 means
 * explicit "on,off" integers, mode 1 is sent as "I" and mode 2 as "-1". In modes 1 and 2 the on
 * and off variables are set to 0. The mode variable is the only one checked for null.
 */
using System;
using System.Runtime.InteropServices;

using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.UCPROG1;
using SELBERO.DTM.General;

namespace SELBERO.DTM.Cmds
{
	[ComVisible(false)]
	public class UCPROG1FODCmd : UCPROG1BaseCmd
	{
		const int CVARIND_MODE =0;
		const int CVARIND_ON =1;
		const int CVARIND_OFF =2;

		public UCPROG1FODCmd(BaseBo bo, UCPROG1CMD cmd, int var, int varon, int varoff)
			: base(bo, cmd, var, varon, varoff)
		{
		}
			
		/// <summary>
		/// Any reply other than "I" or "-1" is taken as two comma fields, so "5,10" sets mode 0, on
		/// to 5 and off to 10. Returns true whenever the mode variable exists.
		/// </summary>
		protected override bool SetCmdData(string data)
		{
			bool final =false;

			CWGenericBase.CWGenericDataType var = Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[0]);
			CWGenericBase.CWGenericDataType varon = Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[1]);
			CWGenericBase.CWGenericDataType varoff = Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[2]);

			if(var != null)
			{
				switch(data)
				{
					case "I":
					{
						var.Value = 1;
						varon.Value = 0;
						varoff.Value = 0;
					}
						break;
					case "-1":
					{
						var.Value = 2;
						varon.Value = 0;
						varoff.Value = 0;
					}
						break;
					default:
					{
						var.Value = 0;
						varon.Value = ToolFunctions.ToInt(UCPROG1ToolFunctions.NextString(ref data, ","));
						varoff.Value = ToolFunctions.ToInt(UCPROG1ToolFunctions.NextString(ref data, ","));
						break;
					}
				}						
				final = true;
			}
		
			return final;
		}

		protected override string GetCmdData()
		{
			string data="";

			CWGenericBase.CWGenericDataType var = Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[0]);
			if(var != null)
			{
				switch(var.Int)
				{
					case 0:
						CWGenericBase.CWGenericDataType varon = Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[1]);
						CWGenericBase.CWGenericDataType varoff = Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[2]);
						data = varon.String + "," + varoff.String;
						break;
					case 1:
						data = "I";
						break;
					// Every mode value other than 0 and 1 is sent as "-1", which matches the parse
					// of "-1" to mode 2.
					default:
						data = "-1";
						break;
				}
			}
		
			return data;
		}
	}
}
