namespace SELBERO.DTM.UCPROG1
{
    /// <summary>
    /// Pairs one transaction info with the delegate that must receive its response, so the reply
    /// reaches the requester that placed it.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    class UCPROG1TransactionData : SELBERO.DTM.General.BaseClass
    {
        /// <summary>
        /// the extended transaction info the very own data
        /// </summary>
        private UCPROG1TransactionInfo m_Info;
        /// <summary>
        /// the response delegate the particular transaction
        /// </summary>
        private DelegateOnTransactionResponse m_ResponsDelegate;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="tracer">the tracer to use</param>
        /// <param name="info">the extended transaction info the constructed transaction data uses</param>
        /// <param name="responsedelegate">the response delegate the constructed transaction data uses</param>
        public UCPROG1TransactionData(CWGenericBase.CWTracer tracer, UCPROG1TransactionInfo info, DelegateOnTransactionResponse responsedelegate) :
            base(tracer)
        {
            m_Info = info;
            m_ResponsDelegate = responsedelegate;
        }

        /// <summary>
        /// cleans up the allocated ressources
        /// </summary>
        /// <param name="disposing">true if called from destructors, false if called from IDispose</param>
        protected override bool Dispose(bool disposing)
        {
            bool ret = false;
            Tracer.TraceIn();

            // Both branches succeed because this object owns nothing to release; it only drops its
            // references to the info and the delegate.
            if (disposing)
            {
                ret = true;
            }
            else
            {
                ret = true;
            }
            if (ret)
            {
                m_ResponsDelegate = null;
                m_Info = null;
            }
            Tracer.TraceOut();
            return ret;
        }

        /// <summary>
        /// After Dispose this returns null, so read it before the object is disposed.
        /// </summary>
        public UCPROG1TransactionInfo Info
        {
            get
            {
                return m_Info;
            }
        }

        /// <summary>
        /// After Dispose this is null as well; check it before invoking.
        /// </summary>
        public DelegateOnTransactionResponse ResponsDelegate
        {
            get
            {
                return m_ResponsDelegate;
            }
        }
    }

}
