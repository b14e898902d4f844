/*
 * Job-manager job that carries a progress window, so the queued close callback knows which window
 * to close and dispose.
 */
using CodeWrights.JobManager;

namespace SELBERO.DTM.UCPROG1
{
   class AsyncCloseWindowJob :clsAsyncJob
    {
      public readonly frmCommunicationActive Frm;
      public AsyncCloseWindowJob(delAsyncJobExecute jobexecutor, frmCommunicationActive frm) : base(0, "Execute response", jobexecutor)
      {
         Frm=frm;

      }

   }
}
