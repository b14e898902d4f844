/*
 * Pads the first variable's text with characters from a template until it reaches the template's
 * length.
 */
using System.Runtime.InteropServices;

using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.UCPROG1;
using SELBERO.DTM.General;

namespace SELBERO.DTM.Cmds
{
	/// <summary>
	/// 고정 문자열 명령
	/// </summary>
	[ComVisible(false)]
	public class UCPROG1FixedStringCmd : UCPROG1BaseCmd
	{
		string m_Template="";
		bool m_LeftPad;
		public UCPROG1FixedStringCmd(BaseBo bo, UCPROG1CMD cmd, int var, string template, bool leftpad)
			: base(bo, cmd, var)
		{
			m_Template = template;
			m_LeftPad = leftpad;
		}

		protected override string GetCmdData()
		{
			string ret = "";
			ret = base.GetCmdData();

			// Values as long as the template or longer pass through unchanged. With template
			// "0000" and value "12", leftpad true gives "1200" because the template tail is
			// appended, and false gives "0012" because the template head is prepended.
			if(m_Template.Length > ret.Length)
			{
				if(m_LeftPad)
				{
					ret += m_Template.Substring(ret.Length, m_Template.Length - ret.Length);
				}
				else
				{
					ret = m_Template.Substring(0, m_Template.Length - ret.Length)+ret;
				}
			}
			return ret;
		}
	}
}
