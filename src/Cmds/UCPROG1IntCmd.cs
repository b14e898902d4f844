/*
 * Parses a reply into one integer variable. Writes use the base formatting, which sends the
 * variable's String text.
 */
using System.Runtime.InteropServices;

using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.UCPROG1;
using SELBERO.DTM.General;

namespace SELBERO.DTM.Cmds
{
	[ComVisible(false)]
	public class UCPROG1IntCmd : UCPROG1BaseCmd
	{
		public UCPROG1IntCmd(BaseBo bo, UCPROG1CMD cmd, int var)
			: base(bo, cmd, var)
		{
		}

		/// <summary>
		/// Lets a raw command string be used instead of an enum value.
		/// </summary>
		public UCPROG1IntCmd(BaseBo bo, string cmd, int var)
			: base(bo, cmd, var)
		{
		}
	
		protected override bool SetCmdData(string data)
		{
			bool final =false;
		
			// Returns false only if the variable is missing.
			CWGenericBase.CWGenericDataType var = Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[0]);
			if(var != null)
			{
				var.Value = ToolFunctions.ToInt(data);
				final = true;
			}
		
			return final;
		}
	}
}
