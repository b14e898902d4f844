/*
 * Stores a hysteresis reply in one of two value variables, chosen by whether the reply ends in
 * "%", and records which one was used in a unit variable. Unit 1 selects the percent variable and
 * 0 the MM variable. Writes send the variable that the unit selects, adding "%" back for percent.
 */
using System.Runtime.InteropServices;

using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.UCPROG1;
using SELBERO.DTM.General;

namespace SELBERO.DTM.Cmds
{
	[ComVisible(false)]
	public class UCPROG1HysteresisCmd : UCPROG1BaseCmd
	{
		const int CVARIND_UNIT = 0;
		const int CVARIND_MM = 1;
		const int CVARIND_PERCENT = 2;
		/// <summary>
		/// The two extra ids are passed as an explicit array, which fills the params argument in
		/// the same order as the CVARIND constants.
		/// </summary>
		public UCPROG1HysteresisCmd(BaseBo bo, UCPROG1CMD cmd, int var, int var_mm, int var_percent)
			: base(bo, cmd, var, new int[]{var_mm, var_percent})
		{
		}
			
		/// <summary>
		/// For example, "2.5%" sets the percent variable to 2.5 and unit to 1, while "3" sets the
		/// MM variable to 3 and unit to 0. The variable not chosen keeps its earlier value.
		/// </summary>
		protected override bool SetCmdData(string data)
		{
			bool final =false;
			bool unit = false;
			if(data.Length > 0 && data.Substring(data.Length-1) == "%")
			{
				unit = true;
				data = data.Substring(0, data.Length-1);
			}
			if(unit)
			{
				Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[CVARIND_PERCENT]).Value = (UCPROG1ToolFunctions.ToUCPROG1Float(data));
			}
			else
			{
				Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[CVARIND_MM]).Value = (UCPROG1ToolFunctions.ToUCPROG1Float(data));
			}
			Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[CVARIND_UNIT]).Value = unit?1:0;
			final = true;
		
			return final;
		}

		protected override string GetCmdData()
		{
			string data = "";
			// Any unit value other than 1 sends the MM variable without a suffix.
			if(Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[CVARIND_UNIT]).Int == 1)
			{
				data = UCPROG1ToolFunctions.FloatToUCPROG1String(Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[CVARIND_PERCENT]).Float) + "%";
			}
			else
			{
				data = UCPROG1ToolFunctions.FloatToUCPROG1String(Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[CVARIND_MM]).Float);
			}
			return data;
		}
		
	}
}
