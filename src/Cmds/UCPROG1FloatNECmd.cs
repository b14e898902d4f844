/*
 * Exchanges one float variable whose value can also be the token "NE", which is stored as the
 * number -9999.
 */
using System.Runtime.InteropServices;

using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.UCPROG1;
using SELBERO.DTM.General;

namespace SELBERO.DTM.Cmds
{
	[ComVisible(false)]
	public class UCPROG1FloatNECmd : UCPROG1BaseCmd
	{
		public UCPROG1FloatNECmd(BaseBo bo, UCPROG1CMD cmd, int var)
			: base(bo, cmd, var)
		{
		}
	
		protected override bool SetCmdData(string data)
		{
			bool final =false;
		
			CWGenericBase.CWGenericDataType var = Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[0]);
			if(var != null)
			{
				// The "NE" test is exact and case-sensitive, and any other text goes through the
				// float conversion.
				if(data == "NE")
				{
					var.Value = -9999;
				}
				else
				{
					var.Value = UCPROG1ToolFunctions.ToUCPROG1Float(data);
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
				// The comparison is exact, so only a stored value of exactly -9999 is sent as "NE"
				// and a value such as -9999.5 is formatted as a number.
				if(var.Float == -9999f)
				{
					data = "NE";
				}
				else
				{
					data = UCPROG1ToolFunctions.FloatToUCPROG1String(var.Float);
				}
			}
		
			return data;
		}

	}
}
