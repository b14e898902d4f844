/*
 * Sends a command that carries no data and turns the device reply into a result, where only "+"
 * counts as success. Success and failure can each show their own message, and an empty message
 * string shows nothing.
 */
using System.Runtime.InteropServices;

using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.UCPROG1;
using SELBERO.DTM.General;

namespace SELBERO.DTM.Cmds
{
	[ComVisible(false)]
	public class UCPROG1ActionCmd : UCPROG1BaseCmd
	{
		string m_SuccessMsg="";
		string m_FailMsg="";
		/// <summary>
		/// Passing 0 as the variable leaves VarList empty, so this command is tied to no
		/// business-object value.
		/// </summary>
		public UCPROG1ActionCmd(BaseBo bo, UCPROG1CMD cmd, string successmsg, string failmsg)
			: base(bo, cmd, 0)
		{
			m_SuccessMsg = successmsg;
			m_FailMsg = failmsg;
		}
		
		protected override string GetCmdData()
		{
			return "";
		}

		protected override bool SetCmdData(string data)
		{
			bool final = false;

			if(data == "+")
			{
				if(m_SuccessMsg != "")
				{
					ToolFunctions.ShowErrorMessage(Bo.DTMModule, m_SuccessMsg, "");
				}
				final = true;
			}
			else
			{
				if(m_FailMsg != "")
				{
					ToolFunctions.ShowErrorMessage(Bo.DTMModule, m_FailMsg, "");
				}
			}

			return final;
		}
		
	}
}
