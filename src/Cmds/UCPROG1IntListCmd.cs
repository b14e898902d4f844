/*
 * Exchanges a comma-separated list of integers with an ordered list of variables, one field per
 * variable.
 */
using System;
using System.Runtime.InteropServices;

using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.UCPROG1;
using SELBERO.DTM.General;

namespace SELBERO.DTM.Cmds
{
	[ComVisible(false)]
	public class UCPROG1IntListCmd : UCPROG1BaseCmd
	{
		public UCPROG1IntListCmd(BaseBo bo, UCPROG1CMD cmd, int var, params int[] vars)
			: base(bo, cmd, var, vars)
		{
		}

		/// <summary>
		/// Fields are taken in VarList order, so "1,2,3" with three ids sets them to 1, 2 and 3. A
		/// missing variable stops the loop and returns false, and any earlier variables stay set.
		/// </summary>
		protected override bool SetCmdData(string data)
		{
			bool final = false;

			final = true;

			for(int i = 0; i < VarList.Count; i++)
			{
				CWGenericBase.CWGenericDataType var = Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[i]);
				if(var != null)
				{
					var.Value = ToolFunctions.ToInt(UCPROG1ToolFunctions.NextString(ref data, ","));
				}
				else
				{
					final = false;
					break;
				}
			}

			return final;
		}

		protected override string GetCmdData()
		{
			string data = "";

			// Missing variables are skipped, so their fields are left out of the joined text
			// rather than sent empty.
			for(int i = 0; i < VarList.Count; i++)
			{
				CWGenericBase.CWGenericDataType var = Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[i]);
				if(var != null)
				{
					if(i == 0)
					{
						data = var.String;
					}
					else
					{
						data = data + "," + var.String;
					}
				}
			}

			return data;
		}
	}
}
