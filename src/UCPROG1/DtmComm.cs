/*
 * Owns the UCPROG1RS232Communication object, which is created once the base is initialized and
 * disposed on release. It drives the connection state through connect and disconnect. The port to
 * open is read from VarSerialPort in the business object at connect time, and DoLog writes text
 * into VarLog.
 */
using System;
using CWGenericBase;
using SELBERO.DTM.CommunicationBase;
using SELBERO.DTM.General;


namespace SELBERO.DTM.UCPROG1
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class DtmComm : CWBaseCommunicationComm
	{
		private UCPROG1RS232Communication m_UCPROG1Comm = null;

		private string m_LogToggleStr = "";

		public DtmComm(CWTracer tracer)
			: base(false)
		{
			Configuration.DirectConnect = true;
		}

		protected override void OnRelease()
		{
			if (m_UCPROG1Comm != null)
			{
				m_UCPROG1Comm.Dispose();
				m_UCPROG1Comm = null;
			}

			base.OnRelease();
		}

		protected override void OnInitialized()
		{
			base.OnInitialized();
			// Tracer has to be created by now!

			// Hardware specific part down here
			m_UCPROG1Comm = new UCPROG1RS232Communication(this, Tracer);
		}

		/// <summary>
		/// The state moves to CONNECTING before Open and falls back to CLOSED if Open fails; on
		/// success CHECKING and CONNECTED are set back to back. A failed SetPort reports an error
		/// and leaves the state unchanged. Without a communication object the result is false.
		/// </summary>
		public override bool ConnectRequest()
		{
			bool bResult = false;

			Tracer.TraceIn();

			if (m_UCPROG1Comm != null)
			{
				string portToUse = BOModule.GetObject((int)CWBaseDefinitions.DATASET.DATASET_DEFAULT, (int)VAR.VarSerialPort).String;

				bResult = m_UCPROG1Comm.SetPort(portToUse);
				if (!bResult)
				{
					((DtmBo)BOModule).ErrorMessage(VAR.MsgSetPortError.ToString(), portToUse + " ");
				}

				if (bResult)
				{
					FDTStateChangeRequest(CWBaseDefinitions.FDT_STATE.STATE_CONNECTING);
					bResult = m_UCPROG1Comm.Open();
					if (!bResult)
					{
						FDTStateChangeRequest(CWBaseDefinitions.FDT_STATE.STATE_CLOSED);
						((DtmBo)BOModule).ErrorMessage(VAR.MsgOpenPortError.ToString(), portToUse + " ");
					}
				}

				if (bResult)
				{
					FDTStateChangeRequest(CWBaseDefinitions.FDT_STATE.STATE_CHECKING);
					FDTStateChangeRequest(CWBaseDefinitions.FDT_STATE.STATE_CONNECTED);
				}
			}

			Tracer.TraceOut();

			return bResult;
		}

		/// <summary>
		/// Always returns true, even with no communication object; PrepareClose runs before the
		/// DISCONNECTING state is announced.
		/// </summary>
		public override bool DisconnectRequest()
		{
			bool bResult = false;

			Tracer.TraceIn();
			bResult = true;
			if (m_UCPROG1Comm != null)
			{
				m_UCPROG1Comm.PrepareClose();
				FDTStateChangeRequest(CWBaseDefinitions.FDT_STATE.STATE_DISCONNECTING);
				m_UCPROG1Comm.Close();
				FDTStateChangeRequest(CWBaseDefinitions.FDT_STATE.STATE_CLOSED);
			}
			Tracer.TraceOut();

			return bResult;
		}

		internal bool TransactionRequest(UCPROG1TransactionInfo transinfo, DelegateOnTransactionResponse responsedelegate)
		{
			bool bSuccess = false;

			if (m_UCPROG1Comm != null)
				bSuccess = m_UCPROG1Comm.TransactionRequest(transinfo, responsedelegate);

			return bSuccess;
		}

		/// <summary>
		/// The prefix alternates so that two calls with the same text still write different values:
		/// "x" then "x" gives "-x" then "|x".
		/// </summary>
		internal void DoLog(string text)
		{
			if (m_LogToggleStr == "-")
				m_LogToggleStr = "|";
			else
				m_LogToggleStr = "-";

			BOModule.GetObject((int)CWBaseDefinitions.DATASET.DATASET_DEFAULT, (int)VAR.VarLog).Value = m_LogToggleStr + text;
		}
	} // class DtmComm
} // namespace SELBERO.DTM.UCPROG1
