/*
 * Binds one device command, either an enum value or a raw command string, to a list of
 * business-object variable ids, and builds read and write transactions for it. Subclasses override
 * GetCmdData to format the variables into request text and SetCmdData to parse reply text back
 * into them. When a reply arrives, OnTransactionResponse decides whether the request was a read,
 * clears the to-be-written state of every listed variable when the outcome allows it, and raises
 * OnCmdReadResponse for reads. A timeout of 0 selects the MakeTransaction overloads that take no
 * timeout argument.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;

using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.UCPROG1;
using SELBERO.DTM.General;

namespace SELBERO.DTM.Cmds
{
	[ComVisible(false)]
	public class UCPROG1BaseCmd : BaseClass
	{
		private BaseBo m_Bo;
		private UCPROG1CMD m_Cmd;
		private string m_StringCmd="";
		private ArrayList m_VarList;
		private int m_WriteTimeout = 0;
		private int m_ReadTimeout = 0;

		/// <summary>
		/// A first id of 0 or less is not stored, so VarList can be empty. Every id in vars is
		/// stored in the order given.
		/// </summary>
		private UCPROG1BaseCmd(BaseBo bo, int var, params int[] vars)
			: base(bo.Tracer)
		{
			m_Bo = bo;
			m_VarList = new ArrayList();
			if(var > 0)
			{
				m_VarList.Add(var);
			}
			if(vars != null)
			{
				for(int i = 0; i < vars.Length; i++)
				{
					m_VarList.Add(vars[i]);
				}
			}
		}

		public UCPROG1BaseCmd(BaseBo bo, UCPROG1CMD cmd, int var, params int[] vars)
			: this(bo, var, vars)
		{
			m_Cmd = cmd;
		}

		public UCPROG1BaseCmd(BaseBo bo, string cmd, int var, params int[] vars)
			: this(bo, var, vars)
		{
			// String commands carry NULL as their enum value, so Hashkey and the response test
			// tell them apart by the stored text.
			m_Cmd = UCPROG1CMD.NULL;
			m_StringCmd = cmd;
		}

		/// <summary>
		/// DTM 관련 변수 정리 함수
		/// </summary>
		protected override bool Dispose(bool disposing)
		{
			bool final = false;
			m_Bo = null;
			m_VarList = null;
			final = true;

			return final;
		}

		/// <summary>
		/// String commands share the NULL enum value, so the command text is appended to keep keys
		/// distinct, e.g. "NULL_ABC".
		/// </summary>
		public string Hashkey
		{
			get
			{
				string hash = m_Cmd.ToString();
				if(m_Cmd == UCPROG1CMD.NULL)
				{
					hash=hash+"_"+m_StringCmd;
				}
				return hash;
			}
		}

		public UCPROG1CMD Cmd
		{
			get
			{
				return m_Cmd;
			}
		}

		public ArrayList VarList
		{
			get
			{
				return m_VarList;
			}
		}


		protected BaseBo Bo
		{
			get
			{
				return m_Bo;
			}
		}

		public int WriteTimeout
		{
			get{return m_WriteTimeout;}
			set{m_WriteTimeout = value;}
		}

		public int ReadTimeout
		{
			get{return m_ReadTimeout;}
			set{m_ReadTimeout = value;}
		}
		#region CALLBACK

		public event DelegateOnCmdReadResponse OnCmdReadResponse;


		#endregion

		/// <summary>
		/// Enum commands pass no request text, while string commands pass the command text itself
		/// as the request, which OnTransactionResponse later recognises as a read.
		/// </summary>
		public virtual UCPROG1TransactionInfo GetReadTransaction(string commref)
		{
			UCPROG1TransactionInfo trsn = null;
			if(m_StringCmd == "")
			{
				if(m_ReadTimeout == 0)
				{
					trsn =UCPROG1TransactionInfo.MakeTransaction(commref, m_Cmd);
				}
				else
				{
					trsn =UCPROG1TransactionInfo.MakeTransaction(commref, m_Cmd, m_StringCmd, null, m_ReadTimeout);
				}
			}
			else
			{
				if(m_ReadTimeout == 0)
				{
					trsn =UCPROG1TransactionInfo.MakeTransaction(commref, m_Cmd, m_StringCmd, m_StringCmd);
				}
				else
				{
					trsn =UCPROG1TransactionInfo.MakeTransaction(commref, m_Cmd, m_StringCmd, m_StringCmd, m_ReadTimeout);
				}
				
			}
			return trsn;
		}

		/// <summary>
		/// For a string command the request is "name=data", or just the name when GetCmdData
		/// returns "". For example, name "ABC" and data "5" give "ABC=5".
		/// </summary>
		public virtual UCPROG1TransactionInfo GetWriteTransaction(string commref)
		{
			UCPROG1TransactionInfo trsn = null;

			if(m_StringCmd == "")
			{
				if(m_WriteTimeout == 0)
				{
					trsn =UCPROG1TransactionInfo.MakeTransaction(commref, m_Cmd, m_StringCmd, GetCmdData());
				}
				else
				{
					trsn =UCPROG1TransactionInfo.MakeTransaction(commref, m_Cmd, m_StringCmd, GetCmdData(), m_WriteTimeout);
				}
			}
			else
			{
				string cmdString = GetCmdData();
				if(cmdString != "")
				{
					cmdString = m_StringCmd+"="+cmdString;
				}
				else
				{
					// A bare name equals the command text, so the reply to this write is later
					// treated as a read and parsed by SetCmdData.
					cmdString = m_StringCmd;
				}
				if(m_WriteTimeout == 0)
				{
					trsn =UCPROG1TransactionInfo.MakeTransaction(commref, m_Cmd, m_StringCmd, cmdString);
				}
				else
				{
					trsn =UCPROG1TransactionInfo.MakeTransaction(commref, m_Cmd, m_StringCmd, cmdString, m_WriteTimeout);
				}
			}
			return trsn;
		}

		/// <summary>
		/// Reads the first variable from the ONLINE dataset, so VarList must hold at least one id.
		/// A missing object yields "".
		/// </summary>
		protected virtual string GetCmdData()
		{
			string data="";
			CWGenericBase.CWGenericDataType var = Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)m_VarList[0]);
			if(var != null)
			{
				data = var.String;
			}

			return data;
		}

		protected virtual bool SetCmdData(string data)
		{
			bool final = false;

			CWGenericBase.CWGenericDataType var = Bo.GetObject(CWBaseDefinitions.DATASET.ONLINE, (int)m_VarList[0]);
			if(var != null)
			{
				var.Value = data;
				final = true;
			}
			
			return final;
		}

		protected virtual bool SetCmdDataError()
		{
			return false;
		}

		/// <summary>
		/// On a clean reply to a read, SetCmdData's result decides both the return value and the
		/// reset. On a clean reply to a write, the variables are reset, no callback fires and false
		/// is returned. A failed read raises the callback with false, and a failed write raises
		/// none. On failure the reset depends on SetCmdDataError, which returns false here.
		/// </summary>
		public bool OnTransactionResponse(UCPROG1TransactionInfo info)
		{
			bool responseResult = false;
			bool cbflag = false;
			bool resetFlag = false;
			// A read is a request with no data, or a string command whose request text equals the
			// command text.
			bool readFlag = info.CmdRequestData == null || (info.Cmd == UCPROG1CMD.NULL && info.StringCmd == info.CmdRequestData);
			if(info.CommError == CWBaseDefinitions.COMMUNICATION_ERROR.NONE)
			{
				if(readFlag)
				{
					resetFlag = SetCmdData(info.CmdResponseData);
					responseResult = resetFlag;
					cbflag = true;
				}
				else
				{
					//우연히 응답 데이터가 겹쳐서 온 경우는 바로 무시해 버림, 아마도 이전 cmd에 해당하는 응답문일 가능성이 높음.
					resetFlag = true;
				}
			}
			else
			{
				if(readFlag)
				{
					responseResult = false;
					cbflag = true;
				}
				resetFlag = SetCmdDataError();
			}

			if(resetFlag)
			{
				// The reset covers every listed variable, not just the first.
				for(int i = 0; i < m_VarList.Count; i++)
				{
					m_Bo.ResetBoValueToBeWrittenState((int)m_VarList[i]);
				}
			}
			if(cbflag && OnCmdReadResponse != null)
			{
				OnCmdReadResponse(this, responseResult);
			}

			return responseResult;
		}
	}
}
