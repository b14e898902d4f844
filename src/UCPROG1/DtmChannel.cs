/*
 * Exposes a single protocol channel between the caller and DtmComm. Transaction requests are
 * converted from XML into UCPROG1TransactionInfo, sent through DtmComm, and answered via
 * OnTransactionResponse. Successful connect responses are not passed on directly: each starts a
 * UCPROG1ConnectionChecker tracked in m_ConnectCheckList, and the base learns the outcome only
 * when OnConnectCheckerResponse runs. The sub-topology check allows at most one child.
 */
using System.Collections;
using CWGenericBase;
using Jigfdt.Fdt100;
using SELBERO.DTM.CommunicationBase;

namespace SELBERO.DTM.UCPROG1
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class DtmChannel : CWChannel
	{
		public DtmChannel(string ChannelName, CWBaseDTM DTMModule, CWBaseComm CommunicationModule, CWBaseBusinessObject BOModule, string[] supp)
			: base(ChannelName, DTMModule, CommunicationModule, BOModule, false, supp)
		{
			SetXMLConverter = new UCPROG1XMLConverter();

			m_ConnectCheckList = new ArrayList();
			m_ResponseDelegate = new DelegateOnTransactionResponse(OnTransactionResponse);
		}

		protected override void Dispose(bool Disposing)
		{
			m_ConnectCheckList = null;
			m_ResponseDelegate = null;

			base.Dispose(Disposing);
		}

		/// <summary>
		/// The checker is added to the list before Start so it is already tracked if it reports
		/// back. If Start fails, it is removed and disposed, and the failure goes to the base at
		/// once. On success the method returns true without calling the base.
		/// </summary>
		protected override bool Handle_OnConnectResponse(bool bResult, BaseConnectInfo CInfo)
		{
			bool bSuccess = false;

			if (bResult)
			{
				UCPROG1ConnectionChecker ConnectionChecker = new UCPROG1ConnectionChecker(Tracer, this, CInfo, DTMModule.JobManager);
				lock (m_ConnectCheckList.SyncRoot) m_ConnectCheckList.Add(ConnectionChecker);

				bSuccess = ConnectionChecker.Start();
				if (!bSuccess)
				{
					lock (m_ConnectCheckList.SyncRoot) m_ConnectCheckList.Remove(ConnectionChecker);
					ConnectionChecker.Dispose();
					bResult = false;
				}
			}

			if (!bResult)
			{
				bSuccess = base.Handle_OnConnectResponse(bResult, CInfo);
			}

			return bSuccess;
		}

		protected override bool HandleIFdtCommunication_TransactionRequest(string invokeId, string fieldbusFrame)
		{
			bool bSuccess = false;

			if (XMLConverter is UCPROG1XMLConverter)
			{
				UCPROG1TransactionInfo Info = null;

				Info = ((UCPROG1XMLConverter)XMLConverter).ConvertTransactionRequest(this, invokeId, fieldbusFrame) as UCPROG1TransactionInfo;

				bSuccess = (Info != null);
				if (bSuccess)
				{
					Info.ContextInfo = GetCommInfo(Info.CommRef);
					bSuccess = ((DtmComm)CommModule).TransactionRequest(Info, m_ResponseDelegate);
				}
			}
			return bSuccess;
		}

		protected override bool HandleIFdtChannelSubTopology_ValidateAddChild(string childsystemTag)
		{
			bool bSuccess = false;

			bSuccess = base.HandleIFdtChannelSubTopology_ValidateAddChild(childsystemTag);
			if (bSuccess)
			{
				string[] childNodes = null;
				bSuccess = DTMModule.Topology.GetChildNodes(DTMModule.SystemTag, ChannelPath, out childNodes);
				if (bSuccess)
				{
					// A null child list counts as failure, and any existing child also rejects, so
					// a second child cannot be added.
					if ((childNodes == null) || (childNodes.Length > 0))
						bSuccess = false;
				}
			}
			return bSuccess;
		}

		internal void OnConnectCheckerResponse(UCPROG1ConnectionChecker checker, bool success)
		{
			lock (m_ConnectCheckList.SyncRoot) m_ConnectCheckList.Remove(checker);
			base.Handle_OnConnectResponse(success, checker.ConnectInfo);
			checker.Dispose();
		}

		/// <summary>
		/// Responses whose communication reference has no callback, or whose conversion fails, are
		/// dropped without notice.
		/// </summary>
		private void OnTransactionResponse(UCPROG1TransactionInfo info)
		{
			if (XMLConverter is UCPROG1XMLConverter)
			{
				IFdtCommunicationEvents callback = GetCommCallback(info.CommRef);
				if (callback != null)
				{
					if (((UCPROG1XMLConverter)XMLConverter).ConvertTransactionResponse(info))
						callback.OnTransactionResponse(info.InvokeID, info.FieldbusFrameResponse);
				}
			}
		}

		private ArrayList m_ConnectCheckList;
		private DelegateOnTransactionResponse m_ResponseDelegate;
	} // class DtmChannel
} // namespace SELBERO.DTM.UCPROG1
