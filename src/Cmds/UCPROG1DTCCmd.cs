/*
 * Maps a reply of the form "integer,float" onto two variables and formats them back the same way.
 * The float part is optional in replies: when nothing is left after the integer field, the second
 * variable is set to 25.
 */
using System;
using System.Runtime.InteropServices;

using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.UCPROG1;
using SELBERO.DTM.General;

namespace SELBERO.DTM.Cmds
{
	[ComVisible(false)]
	public class UCPROG1DTCCmd : UCPROG1BaseCmd
	{
		public UCPROG1DTCCmd(BaseBo bo, UCPROG1CMD cmd, int var, int vartemp)
			: base(bo, cmd, var, vartemp)
		{
		}

		/// <summary>
		/// For example, "3,12.5" sets the first variable to 3 and the second to the float of
		/// "12.5". A missing variable stops the loop and returns false, and any earlier variables
		/// stay written.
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
					if(i==0)
					{
						var.Value = ToolFunctions.ToInt(UCPROG1ToolFunctions.NextString(ref data, ","));
					}
					else
					{
						if(data == "")
							var.Value = 25;
						else
							var.Value = UCPROG1ToolFunctions.ToUCPROG1Float(data);
					}
				}
				else
				{
					final = false;
					break;
				}
			}

			return final;
		}

		/// <summary>
		/// Missing variables are skipped, so the result may lack fields.
		/// </summary>
		protected override string GetCmdData()
		{
			string data = "";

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
						data = data + "," + UCPROG1ToolFunctions.FloatToUCPROG1String(var.Float);
					}
				}
			}

			return data;
		}

	}
}
