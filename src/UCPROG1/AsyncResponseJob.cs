/*
 * Pairs a job executor with a response's transaction data, passing zero and a fixed description to
 * the base job class.
 */
using CodeWrights.JobManager;

namespace SELBERO.DTM.UCPROG1
{
	/// <summary>
	/// Summary description for AsyncResponseJob.
	/// </summary>
	internal class AsyncResponseJob : clsAsyncJob
	{
		public readonly UCPROG1TransactionData ReponseData;

		public AsyncResponseJob(delAsyncJobExecute jobexecutor, UCPROG1TransactionData respdata) : 
			base(0, "Execute response", jobexecutor)
		{
			ReponseData = respdata;
		}

	}
}
