/*
 * Handles two jobs at connect time for the UC-PROG1 protocol: UCPROG1ConnectInfo takes an optional
 * device type from the connect request XML, and UCPROG1ConnectValidator checks the connected
 * device's ID. The validator gives its caller a queue holding one ID transaction through
 * GetValidationTransactions. OnTransactionResponse keeps the ID from each reply, and the stored ID
 * is compared only when the block reports its end state. A mismatch disconnects, raises an error
 * message and reports false through ValidateFinished, while error and timeout states report false
 * with no message. Once disposed, the callbacks do nothing and no queue is built.
 */
using System;
using Jigfdt.Fdt100;
using CWGenericBase;
using System.Xml;
using SELBERO.DTM.General;
using SELBERO.DTM.UCPROG1;
using CWBaseDefinitions;

namespace SELBERO.DTM.UCPROG1
{
    /// <summary>
    /// Reads the optional deviceType attribute from the FDT connect request XML; a missing
    /// attribute or a parse failure leaves it as "".
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class UCPROG1ConnectInfo : BaseConnectInfo
    {
        private string m_DeviceType = "";

        public UCPROG1ConnectInfo(IFdtCommunicationEvents callBack, string invokeId, string strConnectRequestDoc) :
            base(callBack, invokeId, strConnectRequestDoc)
        {
            // Any exception from parsing the document or running the query is swallowed, so a
            // malformed request still builds the object and DeviceType stays "".
            try
            {
                XmlSeeker xsk = new XmlSeeker(strConnectRequestDoc);
                // Only the deviceType attribute of the ConnectRequest element under the FDT root
                // is read; no other place in the document is searched.
                XmlNode xdtype = xsk.SelectSingleNode("//x:FDT/x:ConnectRequest/@deviceType");
                if (xdtype != null)
                {
                    m_DeviceType = xdtype.Value;
                }
            }
            catch (Exception)
            {
            }
        }

        public string DeviceType
        {
            get { return m_DeviceType; }
        }
    }

    /// <summary>
    /// Reads the device ID after connecting and disconnects with an error message when it does not
    /// match the expected ID.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class UCPROG1ConnectValidator : BaseClass, ITransactionCallback
    {
        public event DelegateUCPROG1ValidateFinished ValidateFinished;

        private string m_DeviceId = "";
        /// <summary>
        /// When true, m_DeviceId is a "|"-separated list matched by substring; when false, the read
        /// ID must equal m_DeviceId exactly.
        /// </summary>
        private bool m_DeviceIdSearchMode;
        /// <summary>
        /// Stays "" until an ID reply arrives, so a block that ends with no reply is compared
        /// against "", and exact mode then fails unless the expected ID is also "".
        /// </summary>
        private string m_ReadDeviceId = "";
        private CWBaseDTM m_Dtm = null;
        /// <summary>
        /// Resource label name passed to GetLabel when building the error text shown on a mismatch.
        /// </summary>
        private string m_MsgDeviceInvalidVariableName = "";

        public UCPROG1ConnectValidator(CWBaseDTM dtm, string deviceid, string msgdeviceinvalidvariablename, bool deviceidsearchmode) :
            base(dtm.Tracer)
        {
            m_Dtm = dtm;
            m_DeviceId = deviceid;
            m_MsgDeviceInvalidVariableName = msgdeviceinvalidvariablename;
            m_DeviceIdSearchMode = deviceidsearchmode;
        }

        /// <summary>
        /// Uses exact matching.
        /// </summary>
        public UCPROG1ConnectValidator(CWBaseDTM dtm, string deviceid, string msgdeviceinvalidvariablename) :
            this(dtm, deviceid, msgdeviceinvalidvariablename, false)
        {
        }

        /// <summary>
        /// Both the disposing and non-disposing paths set toret to true, so m_Dtm is cleared in
        /// each case.
        /// </summary>
        protected override bool Dispose(bool disposing)
        {
            bool toret = false;
            if (disposing)
            {
                try
                {
                    toret = true;
                }
                catch
                {
                }
            }
            else
            {
                toret = true;
            }
            if (toret)
            {
                m_Dtm = null;
            }
            return toret;
        }

        #region ITransactionCallback メンバ

        /// <summary>
        /// Returns null after dispose; otherwise queues a single ID read on the current
        /// communication reference.
        /// </summary>
        public TransactionQueue GetValidationTransactions()
        {
            TransactionQueue toret = null;
            if (!IsDisposed)
            {
                // The reference is read at call time, so the transaction targets whatever
                // connection the communication module currently holds.
                string commref = m_Dtm.CommModule.CommunicationReference;
                toret = new TransactionQueue();
                toret.Enqueue(UCPROG1TransactionInfo.MakeTransaction(commref, UCPROG1CMD.ID));
            }
            return toret;
        }

        void ITransactionCallback.OnTransactionBlockStateChange(TransactionBlock TBlock, CWBaseDefinitions.TBLOCK_STATE blockState)
        {
            if (!IsDisposed)
            {
                if (blockState == CWBaseDefinitions.TBLOCK_STATE.TBLOCK_STATE_END)
                {
                    string errmsg = "";
                    if (m_DeviceIdSearchMode)
                    {
                        // Search mode accepts the read ID when it contains any "|"-separated entry
                        // of the expected list.
                        string devid = m_DeviceId;
                        // The failure text is set first and cleared only on a match; the do-while
                        // checks at least one entry, even when the expected list is empty.
                        errmsg = "Device ID(" + m_ReadDeviceId + ") invalid";

                        do
                        {
                            // An empty entry (for example from "a||b" or an empty list) matches
                            // any read ID, because IndexOf("") is 0.
                            if (m_ReadDeviceId.IndexOf(UCPROG1ToolFunctions.NextString(ref devid, "|")) >= 0)
                            {
                                errmsg = "";
                                break;
                            }
                        } while (devid != "");
                    }
                    else
                    {
                        // Uses ordinal, case-sensitive string equality, so "ab" and "AB" do not
                        // match.
                        if (m_DeviceId != m_ReadDeviceId)
                        {
                            errmsg = "Device ID(" + m_ReadDeviceId + ") invalid";
                        }
                    }
                    if (errmsg != "")
                    {
                        string finalmsg = "";
                        // The label is built from the DTM resource, with the device name and the
                        // error text joined by "|" as its argument string.
                        finalmsg = General.ToolFunctions.GetLabel(m_Dtm.Resource, "", m_MsgDeviceInvalidVariableName, "",
                                        m_Dtm.DtmDeviceName + "|" + errmsg, false);
                        // Disconnects before reporting the error, and ValidateFinished still fires
                        // afterwards with false.
                        m_Dtm.CommModule.DisconnectRequest();
                        m_Dtm.Events.OnErrorMessage(finalmsg);
                    }
                    if (ValidateFinished != null)
                    {
                        ValidateFinished(errmsg == "");
                    }
                }
                else if (blockState == CWBaseDefinitions.TBLOCK_STATE.TBLOCK_STATE_ERROR ||
                         blockState == CWBaseDefinitions.TBLOCK_STATE.TBLOCK_STATE_TIMEOUT)
                {
                    // Error and timeout states report failure without disconnecting or showing a
                    // message, unlike a mismatched ID.
                    if (ValidateFinished != null)
                    {
                        ValidateFinished(false);
                    }
                }
            }
        }

        void ITransactionCallback.OnTransactionResponse(BaseTransactionInfo TInfo)
        {
            if (!IsDisposed && TInfo is UCPROG1TransactionInfo)
            {
                UCPROG1TransactionInfo tinfo = (TInfo as UCPROG1TransactionInfo);
                UCPROG1CMD cmd = tinfo.Cmd;
                // Replies to other commands are ignored, so only ID replies can change
                // m_ReadDeviceId.
                if (cmd != UCPROG1CMD.ID)
                {
                    return;
                }
                // The last ID response received is kept; the comparison happens when the block
                // ends.
                m_ReadDeviceId = tinfo.CmdResponseData;
            }
        }

        #endregion

        private enum CONNECTSTATE
        {
            IDLE = 0,
            START,
            ACTIVE,
            FINISHED
        }
    }
}
