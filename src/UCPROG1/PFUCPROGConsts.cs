/*
 * Defines the identity constants of the UC-PROG1 protocol and the transaction object that carries
 * one UC-PROG1 command through the communication layer. UCPROG1TransactionInfo can only be created
 * through its static MakeTransaction overloads, because both constructors are private. The
 * overloads that take a BaseConnectInfo copy its CommRef and also set ContextInfo, while the
 * overloads that take a reference string do not set it. The command, string command, request
 * payload and timeout are fixed at creation; the response text is added later through
 * SetCmdResponseData, and Hashkey builds a key from the command.
 */
using CWGenericBase;

namespace SELBERO.DTM.UCPROG1
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class UCPROG1Consts
    {
        /// <summary>
        /// The protocol GUID is kept as text without braces, so any comparison with a formatted
        /// Guid has to use the same format.
        /// </summary>
        public const string CPROTID_UCPROG1 = "A12EA18C-3799-40B6-80F9-36A9E4CE51C3";
        public const string CPROTNAME_UCPROG1 = "UC-PROG1";

        public UCPROG1Consts()
        {
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class UCPROG1TransactionInfo : BaseTransactionInfo
    {
        /// <summary>
        /// Default timeout, used by the constructor overload that takes none; its unit is set by
        /// whatever consumes Timeout.
        /// </summary>
        private const int CTIMEOUT_DEF = 200;
        private UCPROG1CMD m_Cmd;
        private string m_StringCmd = "";
        private string m_CmdRequestData = "";
        /// <summary>
        /// Starts as "", so CmdResponseData reads "" rather than null before a reply is stored.
        /// </summary>
        private string m_CmdResponseData = "";
        /// <summary>
        /// This initializer supplies the default for the constructor that takes no timeout; the
        /// constructor that takes a timeout overwrites it.
        /// </summary>
        private int m_Timeout = CTIMEOUT_DEF;

        public static UCPROG1TransactionInfo MakeTransaction(BaseConnectInfo coninfo, UCPROG1CMD cmd, string stringcmd,
                                                                string cmdrequestdata, int timeout)
        {
            // The communication reference comes from the connect info, and the connect info itself
            // is attached as ContextInfo so that code handling the reply can reach it.
            UCPROG1TransactionInfo toret = new UCPROG1TransactionInfo(coninfo.CommRef, cmd, stringcmd, cmdrequestdata, timeout);
            toret.ContextInfo = coninfo;
            return toret;
        }

        public static UCPROG1TransactionInfo MakeTransaction(BaseConnectInfo coninfo, UCPROG1CMD cmd, string stringcmd,
                                                                string cmdrequestdata)
        {
            UCPROG1TransactionInfo toret = new UCPROG1TransactionInfo(coninfo.CommRef, cmd, stringcmd, cmdrequestdata);
            toret.ContextInfo = coninfo;
            return toret;
        }

        public static UCPROG1TransactionInfo MakeTransaction(BaseConnectInfo coninfo, UCPROG1CMD cmd, string stringcmd)
        {
            // A null request payload is passed through unchanged.
            return MakeTransaction(coninfo, cmd, stringcmd, null);
        }

        /// <summary>
        /// Unlike the connect-info overloads, the overloads that take a reference string leave
        /// ContextInfo unset.
        /// </summary>
        public static UCPROG1TransactionInfo MakeTransaction(string commref, UCPROG1CMD cmd, string stringcmd,
                                                                string cmdrequestdata, int timeout)
        {
            UCPROG1TransactionInfo toret = new UCPROG1TransactionInfo(commref, cmd, stringcmd, cmdrequestdata, timeout);
            return toret;
        }

        public static UCPROG1TransactionInfo MakeTransaction(string commref, UCPROG1CMD cmd, string stringcmd,
                                                                string cmdrequestdata)
        {
            UCPROG1TransactionInfo toret = new UCPROG1TransactionInfo(commref, cmd, stringcmd, cmdrequestdata);
            return toret;
        }

        public static UCPROG1TransactionInfo MakeTransaction(string commref, UCPROG1CMD cmd)
        {
            // Used for commands that carry no string command; the Hashkey then depends on the enum
            // alone.
            return MakeTransaction(commref, cmd, "", null);
        }

        private UCPROG1TransactionInfo(string commref, UCPROG1CMD cmd, string stringcmd, string cmdrequestdata)
        {
            base.CommRef = commref;
            m_Cmd = cmd;
            m_StringCmd = stringcmd;
            // Stored as given, and the overloads with fewer arguments pass null, so CmdRequestData
            // can return null.
            m_CmdRequestData = cmdrequestdata;
        }

        private UCPROG1TransactionInfo(string commref, UCPROG1CMD cmd, string stringcmd, string cmdrequestdata, int timeout)
        {
            base.CommRef = commref;
            m_Cmd = cmd;
            m_StringCmd = stringcmd;
            m_CmdRequestData = cmdrequestdata;
            m_Timeout = timeout;
        }

        public void SetCmdResponseData(string dataresponse)
        {
            // Replaces any earlier reply without a check, so the last call wins.
            m_CmdResponseData = dataresponse;
        }

        public UCPROG1CMD Cmd
        {
            get { return m_Cmd; }
        }

        public string StringCmd
        {
            get { return m_StringCmd; }
        }

        public string CmdRequestData
        {
            get { return m_CmdRequestData; }
        }

        public string CmdResponseData
        {
            get { return m_CmdResponseData; }
        }

        public int Timeout
        {
            get { return m_Timeout; }
        }

        /// <summary>
        /// Key for this transaction: the command name, plus the string command for NULL, so string
        /// command requests with different string commands get separate keys.
        /// </summary>
        public string Hashkey
        {
            get
            {
                string hash = m_Cmd.ToString();
                if (m_Cmd == UCPROG1CMD.NULL)
                {
                    // For example, ID gives "ID" whatever its string command is, while NULL with
                    // string command "ABC" gives "NULL_ABC"; a null string command gives "NULL_",
                    // because concatenation treats null as "".
                    hash = hash + "_" + m_StringCmd;
                }
                return hash;
            }
        }
    }
}
