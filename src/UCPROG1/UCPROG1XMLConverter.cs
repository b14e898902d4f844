using System;
using System.Security;
using System.Xml;
using System.Runtime.InteropServices;
using Jigfdt.Fdt100;
using CWBaseDefinitions;
using CWGenericBase;
namespace SELBERO.DTM.UCPROG1
{
	///<summary>
	/// Implementation of CWBaseXMLConverter for UCPROG1
	///</summary>
	[ComVisible(false)]
	public class UCPROG1XMLConverter:CWBaseXMLConverter
	{
		/// <summary>
		/// XML start tag for a Fieldbus XML Frame. 
		///</summary>
		private const string CXML_START="<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<FDT xmlns=\"x-schema:"+
			"FDTUCPROG1CommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">\n";


		/// <summary>
		/// XML end tag for a Fieldbus XML Frame. 
		/// </summary>
		private const string CXML_END="</FDT>";

		/// <summary>
		/// The element (frame element) name for a request. 
		/// </summary>
		private const string CELEMENT_EXCHANGEREQUEST="DataExchangeRequest";

		/// <summary>
		/// The element (frame element) name for a response.  
		/// </summary>
		private const string CELEMENT_EXCHANGERESPONSE="DataExchangeResponse";

		/// <summary>
		/// Qualified name for the communication reference attribute. 
		/// </summary>
		private const string CATTR_COMMREF="communicationReference";

		/// <summary>
		/// Qualified name for the command attribute.
		/// </summary>
		private const string CATTR_CMD="cmd";

		/// <summary>
		/// Qualified name for the timeout attribute
		/// </summary>
		private const string CATTR_TIMEOUT="timeout";

		/// <summary>
		/// Qualified name for the request data attibute.
		/// </summary>
		private const string CATTR_REQUEST="cmdrequestdata";

		/// <summary>
		/// Qualified name for the response data attribute. 
		/// </summary>
		private const string CATTR_RESPONSE="cmdresponsedata";

		public delegate void DelegateOnConnectRequestFailed(string reason);
		public event DelegateOnConnectRequestFailed OnConnectRequestFailed=null;

		private String m_DeviceType="";

		/// <summary>
		/// the constructor.
		/// </summary>
		public UCPROG1XMLConverter(String devicetype)
		{
			m_DeviceType=devicetype;
		}

		public UCPROG1XMLConverter(){}
		/// <summary>
		/// Returns the UCPROG1-protocol-GUID.
		/// </summary>
		/// <returns>the protocol-id</returns>
		public override string ProtocolId()
		{
			return UCPROG1Consts.CPROTID_UCPROG1;
		}


		/// <summary>
		/// overrides the base function.
		/// </summary>
		public override string GetCommRefInTransaction(string strXMLTransactionDoc)
		{
			string strCommRef = ""; 
			XmlSeeker seeker = new XmlSeeker(strXMLTransactionDoc);
			XmlNode attrNode = seeker.SelectSingleNode("//x:FDT/x:DataExchangeRequest/@communicationReference");
			if (attrNode != null)
				strCommRef = attrNode.InnerXml;
			return strCommRef;
		}

		// Definitions of the methods

		public override BaseConnectInfo ConvertConnectRequest(IFdtCommunicationEvents callBack,string invokeId ,string protocolId, string fieldbusFrame)

		{
			return new UCPROG1ConnectInfo(callBack, invokeId, fieldbusFrame);
		}

		public override bool ConvertIFdtCommunicationEvent_OnConnectResponse(string response,ref string CommRef)
		{
		  bool result=false;
		  result = base.ConvertIFdtCommunicationEvent_OnConnectResponse(response,ref CommRef);
		  // The failure event is raised only when the base parse fails and a handler is attached;
		  // the return value is the base result either way.
		  if (!result && (OnConnectRequestFailed != null))
		  {
			string reason="Unknown error";
			// A malformed response must still raise the event, so parse errors become the reason
			// text instead of escaping to the caller.
			try
			{
				XmlSeeker sk=new XmlSeeker(response);
				// Only the communicationError attribute of a CommunicationError element is read;
				// any other failure shape leaves "Unknown error".
				XmlNode node=sk.SelectSingleNode("//x:FDT/fdt:CommunicationError/@communicationError");
				if (node != null)
					reason=node.Value;
			}
			catch(Exception e)
			{	
				reason=e.Message;
			}
			OnConnectRequestFailed(reason);
		  }
		  return result;
		}

		/// <summary>
		/// overrides the abstract method in CWBaseXMLConverter. Returns the necessary 
		/// XML to establish a connection.
		/// </summary>
		public override string ConnectRequest()
		{
			String strRes=CXML_START;
			// With no device type the ConnectRequest carries no deviceType attribute at all,
			// rather than an empty one. The type is inserted without escaping.
			if (m_DeviceType != "")
			{
				strRes += "<ConnectRequest deviceType=\""+m_DeviceType+"\"></ConnectRequest></FDT>";
			}
			else
			{
				strRes += "<ConnectRequest></ConnectRequest></FDT>";
			}
			return strRes;
		} 
	
		/// <summary>
		/// overrides the abstract method in CWBaseXMLConverter. Returns the necessary 
		/// XML to notify the result of a connection-establishment to the master.
		///</summary>
		public override string ConvertConnectResponse(bool bResult, BaseConnectInfo CInfo)
		{
			string strRes="";
			strRes = CXML_START;
			// A null connect info counts as failure even when bResult is true, so the master
			// always gets either a ConnectResponse or a noConnection error.
			if (CInfo!=null && bResult!=false)
				strRes+="<ConnectResponse communicationReference=\""+CInfo.CommRef
					+"\"/>";
			else
				strRes+="<fdt:CommunicationError communicationError=\"noConnection\"/>";
			strRes+=CXML_END;
			return strRes;
		}

		/// <summary>
		/// overrides the abstract method in CWBaseXMLConverter. Returns the necessary 
		/// XML to notify the result of a disconnection to the master.
		/// </summary>		
		public override string ConvertDisconnectResponse(bool bResult, BaseConnectInfo CInfo)
		{
			string strRes="";
			strRes = CXML_START;
			// Same rule as the connect response: both a true result and a connect info are needed
			// for a DisconnectResponse.
			if (CInfo!=null && bResult!=false)
				strRes+="<DisconnectResponse communicationReference=\""+CInfo.CommRef
					+"\"/>";
			else
				strRes+="<fdt:CommunicationError communicationError=\"noConnection\"/>";
			strRes+=CXML_END;
			return strRes;
		}
	
		/// <summary>
		/// overrides the abstract method in CWBaseXMLConverter. Returns the necessary 
		/// XML to close the established connection.
		///</summary>
		public override string DisconnectRequest()
		{
			string strRes="";
			strRes = CXML_START;
			strRes+="<DisconnectRequest communicationReference=\""
				+this.CommModule.CommunicationReference+"\"/>\n";
			strRes+=CXML_END;
			return strRes;
		}


		/// <summary>
		/// overrides the abstract method in CWBaseXMLConverter. Converts a UCPROG1TransactionInfo into
		/// an UCPROG1 Fieldbus-XML-Frame-Request.		
		/// Works only with "UCPROG1TransactionInfo"
		///</summary>
		public override bool ConvertTransactionRequest(BaseTransactionInfo TInfo)
		{
			bool bResult=false;
			if (TInfo is UCPROG1TransactionInfo)
			{
				UCPROG1TransactionInfo uInfo =TInfo as UCPROG1TransactionInfo;

				string strRequest = "";
				strRequest = CXML_START;
				// The attributes are joined as given; only CmdRequestData is escaped, so quotes,
				// ampersands and angle brackets in it cannot break the attribute.
				strRequest += "<DataExchangeRequest communicationReference=\""+
					uInfo.CommRef+"\""+" timeout=\""+ uInfo.Timeout.ToString()
					+"\"" + " cmd=\""+uInfo.Cmd.ToString()+"\""+" "; 
				// A null CmdRequestData leaves out the attribute, while an empty string writes it
				// as cmdrequestdata="".
				if (uInfo.CmdRequestData != null)
					strRequest+="cmdrequestdata=\""+SecurityElement.Escape(uInfo.CmdRequestData)+"\"";
				strRequest+="/>\n</FDT>";

				uInfo.FieldbusFrameRequest=strRequest;
				bResult=true;
			}
			return bResult;
		}
	
		/// <summary>
		/// overrides the abstract method in CWBaseXMLConverter. Converts a UCPROG1TransactionInfo into
		/// an UCPROG1 Fieldbus-XML-Frame-Response.		
		/// Works only with "UCPROG1TransactionInfo"
		///</summary>
		public override bool ConvertTransactionResponse(BaseTransactionInfo  TInfo)
		{
			bool bResult=false;
			if (TInfo is UCPROG1TransactionInfo)		
			{
				UCPROG1TransactionInfo uInfo = TInfo as UCPROG1TransactionInfo;

				String strResponse = "";

				strResponse = CXML_START;
				strResponse += "<DataExchangeResponse communicationReference=\""+uInfo.CommRef
					+"\""+" cmd=\""+uInfo.Cmd.ToString()+"\""+" ";
				// The request data is echoed into the response, escaped as cmdresponsedata below.
				if (uInfo.CmdRequestData != null)
					strResponse += "cmdrequestdata=\""+SecurityElement.Escape(uInfo.CmdRequestData)+"\" ";

				// SecurityElement.Escape turns quotes, ampersands and angle brackets into entities
				// so the response data cannot break the attribute.
				strResponse += "cmdresponsedata=\""+
					SecurityElement.Escape(uInfo.CmdResponseData)+"\"/>\n";

				strResponse += CXML_END;

				uInfo.FieldbusFrameResponse=strResponse;
				bResult=true;
			}
			return bResult;
		}
	
		/// <summary>
		/// overrides the abstract method in CWBaseXMLConverter. 
		/// Makes a BaseTransactionInfo from a FieldbusFrameRequest 
		/// </summary>
		/// <param name="channel">The channel on which the request was received</param>
		/// <param name="invokeId">the invokeId, needed to identify the transaction</param>
		/// <param name="strXMLDoc">The Fieldbus Frame Request</param>
		public override BaseTransactionInfo ConvertTransactionRequest(CWChannel channel, string invokeId, string strXMLDoc)
		{
			UCPROG1TransactionInfo uInfo = null;
			XmlSeeker sk=null;
			// A document that cannot be parsed is swallowed here and the method returns null, as
			// it also does when no DataExchangeRequest is found.
			try
			{
				sk=new XmlSeeker(strXMLDoc);

			}
			catch(Exception)
			{
			}
			if (sk != null)
			{
				XmlElement elem = null;

				string strCommRef="";
				string strTimeout="";
				string strCommand="";
				// Defaults used when an attribute is missing or does not parse: command NOP and
				// timeout 0.
				UCPROG1CMD cmd=UCPROG1CMD.NOP;
				int timeout=0;
				String strData=null;
				elem = sk.SelectSingleNode("//x:FDT/x:DataExchangeRequest") as XmlElement;
				if (elem != null)
				{
					if (elem.HasAttribute(CATTR_COMMREF))
						strCommRef = elem.Attributes[CATTR_COMMREF].Value;
					if (elem.HasAttribute(CATTR_CMD))
					{
						strCommand = elem.Attributes[CATTR_CMD].Value;
						try
						{
							// The parse ignores case, so "nop" or "Nop" both give NOP; an unknown
							// name keeps NOP. Enum.Parse also accepts numeric strings.
							cmd=(UCPROG1CMD)Enum.Parse(typeof(UCPROG1CMD),
								strCommand, true); //  ignorecase
						}
						catch(Exception)
						{
						}
					}
					if (elem.HasAttribute(CATTR_TIMEOUT))
						{
							strTimeout=elem.Attributes[CATTR_TIMEOUT].Value;
							try
							{
								// A timeout that does not parse, such as "abc" or one beyond the
								// Int32 range, stays 0.
								timeout=Convert.ToInt32(strTimeout,10);
							}
							catch(Exception)
							{
							}
						}
					if (elem.HasAttribute(CATTR_REQUEST))
						strData=elem.Attributes[CATTR_REQUEST].Value;

					// A timeout of 0 means none was given, so the overload without a timeout is
					// used and MakeTransaction supplies its own.
					if (timeout != 0)
						uInfo = UCPROG1TransactionInfo.MakeTransaction(strCommRef, cmd, "", strData, timeout);
					else
						uInfo = UCPROG1TransactionInfo.MakeTransaction(strCommRef, cmd, "", strData);

					// The invoke ID is set after creation so the response can be matched to this
					// transaction.
					uInfo.InvokeID=invokeId;
						
				}
			}
			return uInfo;
		}
 

		/// <summary>
		/// overrides the abstract method in CWBaseXMLConverter. 
		/// Converts a BaseTransactionInfo with an COMMUNICATION_ERROR as FieldbusFrameResponse
		/// </summary>
		/// <param name="TInfo">a BaseTransactionInfo</param>
		/// <param name="error">the COMMUNICATION_ERROR, that occured</param>
		/// <returns>true, if BaseTransactionInfo has been converted successfully</returns>
		public override bool ConvertFailedTransactionResponse(BaseTransactionInfo TInfo, COMMUNICATION_ERROR error)
		{
			bool bResult=false;
			if (TInfo != null)
			{
				// The error value is written as the communicationError attribute of a
				// CommunicationError frame, in the same form the connect failure path reads back.
				TInfo.FieldbusFrameResponse = CXML_START+"<fdt:CommunicationError communicationError=\"";

				switch(error)
				{
					case COMMUNICATION_ERROR.COMM_ERROR_Abort:
						TInfo.FieldbusFrameResponse += "abort";
						break;

					case COMMUNICATION_ERROR.COMM_ERROR_Busy:
						TInfo.FieldbusFrameResponse += "busy";
						break;

					case COMMUNICATION_ERROR.COMM_ERROR_DtmSpecific:
						TInfo.FieldbusFrameResponse += "dtmSpecific";
						break;

					case COMMUNICATION_ERROR.COMM_ERROR_InvalidCommunicationReference:
						TInfo.FieldbusFrameResponse += "invalidCommunicationReference";
						break;

					case COMMUNICATION_ERROR.COMM_ERROR_NoConnection:
						TInfo.FieldbusFrameResponse += "noConnection";
						break;

					case COMMUNICATION_ERROR.COMM_ERROR_NoParallelServices:
						TInfo.FieldbusFrameResponse += "noParallelServices";
						break;

					case COMMUNICATION_ERROR.COMM_ERROR_NoPendingRequest:
						TInfo.FieldbusFrameResponse += "noPendingRequest";
						break;

					case COMMUNICATION_ERROR.COMM_ERROR_Timeout:
						TInfo.FieldbusFrameResponse += "timeout";
						break;

					case COMMUNICATION_ERROR.COMM_ERROR_UnknownError:
						TInfo.FieldbusFrameResponse += "unknownError";
						break;

					// Error codes without a case of their own are reported as unknownError.
					default:
						TInfo.FieldbusFrameResponse += "unknownError";
						break;
				}

				// The frame is closed after the switch, so every branch must only append the
				// attribute value.
				TInfo.FieldbusFrameResponse += "\"/>"+CXML_END;
				bResult=true;
			}
			return bResult;
		}
		
		/// <summary>
		/// overrides the abstract method in CWBaseXMLConverter. 
		/// Converts a Fieldbus-XML-Frame-Response into a BaseTransactionInfo
		/// Works only with "UCPROG1TransactionInfo"
		/// </summary>
		/// <param name="TInfo">the BaseTransactionInfo to be converted</param>
		/// <returns>true, if BaseTransactionInfo is succesfully converted</returns>
		public override bool ConvertIFdtCommunicationEvent_OnTransactionResponse(BaseTransactionInfo TInfo)
		{
			// False when TInfo is not a UCPROG1TransactionInfo, the frame cannot be parsed, or no
			// DataExchangeResponse element is present.
			bool bResult=false;
			UCPROG1TransactionInfo uInfo=null;
			if (TInfo is UCPROG1TransactionInfo)
			{
				XmlSeeker sk=null;
				try
				{
					sk=new XmlSeeker(TInfo.FieldbusFrameResponse);
				}
				catch(Exception)
				{
				}
				if (sk != null)
				{
					XmlElement elem = null;
					string strData="";

					uInfo =(UCPROG1TransactionInfo)TInfo;
					elem = sk.SelectSingleNode("//x:FDT/x:DataExchangeResponse") as XmlElement;
					if(elem != null)
					{
						// A response without cmdresponsedata still counts as success and sets the
						// response data to an empty string.
						if(elem.HasAttribute(CATTR_RESPONSE))
							strData = elem.Attributes[CATTR_RESPONSE].Value;

						uInfo.SetCmdResponseData(strData);
						bResult=true;	
					}
				}
			}
			return bResult;
		}
	}
}
