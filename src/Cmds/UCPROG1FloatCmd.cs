/*
 * Exchanges a single float variable with the device, converting through the UCPROG1 float helpers
 * in both directions.
 */
using System.Runtime.InteropServices;

using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.UCPROG1;
using SELBERO.DTM.General;

namespace SELBERO.DTM.Cmds
{
	[ComVisible(false)]
	public class UCPROG1FloatCmd : UCPROG1BaseCmd
	{
		public UCPROG1FloatCmd(BaseBo bo, UCPROG1CMD cmd, int var)
			: base(bo, cmd, var)
		{
		}
	
		/// <summary>
		/// Returns false only when the variable is missing, and the converted value is stored
		/// whatever the reply text.
		/// </summary>
		protected override bool SetCmdData(string data)
		{
			bool final =false;
		
			CWGenericBase.CWGenericDataType var = Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[0]);
			if(var != null)
			{
				var.Value = UCPROG1ToolFunctions.ToUCPROG1Float(data);
				final = true;
			}
		
			return final;
		}

		/// <summary>
		/// Formatting uses the variable's Float view, so the sent text follows FloatToUCPROG1String
		/// rather than the variable's own String.
		/// </summary>
		protected override string GetCmdData()
		{
			string data="";
			CWGenericBase.CWGenericDataType var = Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[0]);
			if(var != null)
			{
				data = UCPROG1ToolFunctions.FloatToUCPROG1String(var.Float);
			}
		
			return data;
		}

	}
}
