using System;
using System.Windows.Forms;
using System.Threading;

namespace SELBERO.DTM.UCPROG1
{
    /// <summary>
    /// Runs the connect verification loop for one channel and reports the result once through the
    /// channel's OnConnectCheckerResponse.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    class UCPROG1ConnectionChecker : SELBERO.DTM.General.BaseClass
    {
        /// <summary>
        /// the channel to handle the connection check for
        /// </summary>
        private DtmChannel m_Channel;
        /// <summary>
        /// the connection info for the connection check
        /// </summary>
        private CWGenericBase.BaseConnectInfo m_ConnectInfo;
        /// <summary>
        /// the job manager handed over by the channel
        /// </summary>
        private CodeWrights.JobManager.clsJobManager m_JobManager;
        /// <summary>
        /// the connect window
        /// </summary>
        private frmConnect m_FrmConnect;
        /// <summary>
        /// the thread the connect window works in
        /// </summary>
        private Thread m_ConnectWindowThread;
        /// <summary>
        /// the connection checker state
        /// 0 idle
        /// -1 user has canceled the connection
        /// 1 the connection check started, The connect window startup request has been placed
        /// 2 connect window is running
        /// </summary>
        private int m_ConnectState;
        /// <summary>
        /// the locking for syncronisation issues of connection checker class with connect window
        /// </summary>
        private object m_ConnectLockObject = new object();

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="tracer">the tracer to use</param>
        /// <param name="channel">the channel to handle the connection check for</param>
        /// <param name="info">the connection info for the connection check</param>
        /// <param name="jobmanager">the job manager handed over by the channel</param>
        public UCPROG1ConnectionChecker(CWGenericBase.CWTracer tracer, DtmChannel channel,
            CWGenericBase.BaseConnectInfo info, CodeWrights.JobManager.clsJobManager jobmanager) : base(tracer)
        {
            Tracer.TraceIn();
            //save the class relevant references
            m_Channel = channel;
            m_ConnectInfo = info;
            m_JobManager = jobmanager;
            Tracer.TraceOut();
        }

        /// <summary>
        /// cleans up the allocated ressources
        /// </summary>
        /// <param name="disposing">true if called from destructors, false if called from IDispose</param>
        protected override bool Dispose(bool disposing)
        {
            bool ret = false;
            Tracer.TraceIn();

            // Only the disposing path closes the window, since another object must not be touched
            // from a finalizer; both paths then drop the references.
            if (disposing)
            {
                // The window runs on its own thread, so it is told to close, as ConnectCheckDone does
                lock (m_ConnectLockObject)
                {
                    if (m_FrmConnect != null)
                    {
                        m_FrmConnect.StartClose();
                    }
                }
                ret = true;
            }
            else
            {
                ret = true;
            }
            if(ret)
            {
                m_FrmConnect = null;
                m_Channel = null;
                m_ConnectInfo = null;
            }
            Tracer.TraceOut();
            return ret;
        }

        /// <summary>
        /// starts the connection check for the given channel data
        /// </summary>
        public bool Start()
        {
            bool ret = false;
            // The state is reset without the lock; Start must not run while an earlier check is
            // still answering.
            m_ConnectState = 0;

            //make first transaction with command 0 - connect verification
            ret = ((DtmComm)m_Channel.CommModule).TransactionRequest(
                               UCPROG1TransactionInfo.MakeTransaction(m_ConnectInfo, UCPROG1CMD.NOP, null),
                               new DelegateOnTransactionResponse(OnTransactionResponse));

            return ret;
        }
        /// <summary>
        /// cancels the connection check
        /// </summary>
        public void Cancel()
        {
            lock (m_ConnectLockObject)
            {
                // Cancel only has an effect while the window is running (state 2); in states 0 and
                // 1 it is ignored and the check keeps retrying.
                if (m_ConnectState == 2)
                {
                    //let the connect window processing stop
                    //setting the connection state to cancel triggers the connection window to close
                    m_ConnectState = -1;
                }
            }
        }

        /// <summary>
        /// ends the connection check and reports the result
        /// </summary>
        /// <param name="success">sets whether the connection check was successful for a valid topology</param>
        private void ConnectCheckDone(bool success)
        {
            //close the connect window
            lock (m_ConnectLockObject)
            {
                // StartClose is used because the window runs on its own thread; the reference is
                // cleared under the lock so a later cancel event finds nothing to close.
                if (m_FrmConnect != null)
                {
                    m_FrmConnect.StartClose();
                    m_FrmConnect = null;
                }
                // Resetting to 0 lets a following Start run the same step sequence again.
                m_ConnectState = 0;
            }
            //report the result
            m_Channel.OnConnectCheckerResponse(this, success);
        }

        /// <summary>
        /// the connection window thread startup
        /// </summary>
        /// <param name="state">nothing</param>
        private void ConnectWindowTreadStart(object state)
        {
            frmConnect form;
            // Creating the form and hooking the cancel event under the lock keeps ConnectCheckDone
            // from seeing a half-built window reference. A check that has already ended (state 0)
            // gets no window.
            lock (m_ConnectLockObject)
            {
                if (m_ConnectState == 0)
                {
                    return;
                }
                //create the connection window
                m_FrmConnect = new frmConnect(m_Channel.DTMModule.Resource, m_Channel.DTMModule.DtmDeviceName,
                    m_Channel.BOModule.GetObject((CWBaseDefinitions.DATASET)DTMDataSetInstances.DATASET_InstanceInfo, (int)DTMInstanceInfoVariableOffset.DIT_DeviceName).String);

                //register the connection cancel event handler
                m_FrmConnect.CancelReceived += new EventHandler(FrmConnect_CancelReceived);
                form = m_FrmConnect;
            }
            //and let the connection window thread run
            Application.Run(form);
        }

        /// <summary>
        /// the cancel event handler that is triggered on a user cancelation of the connection check
        /// </summary>
        /// <param name="sender">the frmconnect object sending the event</param>
        /// <param name="e">nothing</param>
        private void FrmConnect_CancelReceived(object sender, EventArgs e)
        {
            lock (m_ConnectLockObject)
            {
                // The window closes itself on cancel, so the reference is dropped to stop
                // ConnectCheckDone from closing it again.
                m_FrmConnect = null;
                if (m_ConnectState == 2)
                {
                    //let the connect window processing stop
                    //setting the connection state to cancel triggers the connection window to close
                    m_ConnectState = -1;
                }
            }
        }

        /// <summary>
        /// the transaction response handler
        /// that will process further transaction requests or terminate the connection check on success or failure
        /// </summary>
        /// <param name="info">the executed transaction response</param>
        private void OnTransactionResponse(UCPROG1TransactionInfo info)
        {
            bool checkdone = false;

            // A non-empty reply with no communication error ends the check as successful; the flag
            // then skips the retry block so no further request is sent.
            if ((info.CommError == CWBaseDefinitions.COMMUNICATION_ERROR.NONE) && (info.CmdResponseData != null) && (info.CmdResponseData.Length>0))
            {
                ConnectCheckDone(true);
                checkdone = true;
            }
            //send again, if still needed
            //in this special case, since the verification executes quite fast: no info about error should be given
            if (!checkdone)
            {
                bool cancel = false;
                int step = 0;
                // Read and advance the state under the lock so Cancel and the window's cancel
                // event see a consistent value; the step taken is the value before the increment,
                // so state 0 gives step 0, then 1, then 2 stays 2.
                lock (m_ConnectLockObject)
                {
                    step = m_ConnectState;
                    switch (m_ConnectState)
                    {
                        case 0:
                        case 1:
                            m_ConnectState++;
                            break;
                    }
                }
                //process the activities
                switch (step)
                {
                    // The first retry starts the connect window on its own thread, so the waiting
                    // window only appears after a second silent reply; state becomes 2 before the
                    // window exists.
                    case 1:
                        m_ConnectWindowThread = new Thread(ConnectWindowTreadStart);
                        m_ConnectWindowThread.Start();
                        break;
                    // Only a cancel made while the state was 2 ends the loop here; the next
                    // request is skipped and the check reports failure.
                    case -1:
                        cancel = true;
                        break;
                }

                // Each silent reply places one new verification request with this same handler, so
                // the loop runs until a reply has data, the user cancels or a request cannot be
                // placed.
                if ((cancel)
                    || (!((DtmComm)m_Channel.CommModule).TransactionRequest(
                            UCPROG1TransactionInfo.MakeTransaction(m_ConnectInfo, UCPROG1CMD.NOP, null),
                            new DelegateOnTransactionResponse(OnTransactionResponse))))
                {
                    ConnectCheckDone(false);
                }
            }
        }

        /// <summary>
        /// the channel to handle the connection check for
        /// </summary>
        internal DtmChannel Channel
        {
            get
            {
                return m_Channel;
            }
        }
        /// <summary>
        /// the connection info for the connection check
        /// </summary>
        internal CWGenericBase.BaseConnectInfo ConnectInfo
        {
            get
            {
                return m_ConnectInfo;
            }
        }
    }
}
