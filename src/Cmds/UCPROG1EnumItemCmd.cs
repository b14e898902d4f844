/*
 * Maps an integer variable to one of a fixed list of protocol strings, where the variable's value
 * is the position of the string in the list. Replies are matched against the list to get the
 * index, and writes send the string at the stored index. Both constructors build the same list and
 * differ only in whether the command is an enum value or raw text.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;

using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.UCPROG1;

namespace SELBERO.DTM.Cmds
{
	[ComVisible(false)]
	public class UCPROG1EnumItemCmd : UCPROG1BaseCmd
	{
		/// <summary>
		/// Always holds at least the first item, so index 0 exists as a fallback.
		/// </summary>
		ArrayList m_CmdItems;
		public UCPROG1EnumItemCmd(BaseBo bo, UCPROG1CMD cmd, int var, string cmditem, params string[] cmditems)
			: base(bo, cmd, var)
		{
			m_CmdItems = new ArrayList();
			m_CmdItems.Add(cmditem);

			if(cmditems != null)
			{
				for(int i = 0; i < cmditems.Length; i++)
				{
					m_CmdItems.Add(cmditems[i]);
				}
			}
		}

		public UCPROG1EnumItemCmd(BaseBo bo, string cmd, int var, string cmditem, params string[] cmditems)
			: base(bo, cmd, var)
		{
			m_CmdItems = new ArrayList();
			m_CmdItems.Add(cmditem);

			if(cmditems != null)
			{
				for(int i = 0; i < cmditems.Length; i++)
				{
					m_CmdItems.Add(cmditems[i]);
				}
			}
		}

		/// <summary>
		/// DTM 관련 변수 정리 함수
		/// </summary>
		protected override bool Dispose(bool disposing)
		{
			bool final = base.Dispose(disposing);
			if(final)
			{
				m_CmdItems = null;
			}

			return final;
		}

		/// <summary>
		/// Matching is exact and case-sensitive. With items "OFF" and "ON", the reply "ON" stores 1
		/// and an unknown reply "X" stores 0, and both return true. Only a missing variable returns
		/// false.
		/// </summary>
		protected override bool SetCmdData(string data)
		{
			bool final = false;
			CWGenericBase.CWGenericDataType var = Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[0]);
			if(var != null)
			{
				for(int i = 0; i < m_CmdItems.Count; i++)
				{
					if(data == (string)m_CmdItems[i])
					{
						var.Value = i;
						final = true;
						break;
					}
				}
				if(!final)
				{
					var.Value = 0;
					final = true;
				}
			}

			return final;
		}

		protected override string GetCmdData()
		{
			string data = "";

			CWGenericBase.CWGenericDataType var = Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)VarList[0]);
			if(var != null)
			{
				int index = var.Int;
				// An out-of-range index, such as -1 or the list length, falls back to the first
				// item rather than failing.
				if(index >= 0 && index < m_CmdItems.Count)
				{
					data = (string)m_CmdItems[index];
				}
				else
				{
					data = (string)m_CmdItems[0];
				}
			}

			return data;
		}
	}	
}
