// Stand-in for the framework's job manager (CodeWrights.JobManager) and its SDK component loader
// (XPComponent.CustomSDK1Manager, CodeWrights.SDKModule.LabelModule). Not the real framework.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using CWGenericBase;

namespace CodeWrights.JobManager
{
	public delegate bool delAsyncJobExecute(clsAsyncJob job, bool bSynchronous);

	public class clsAsyncJob
	{
		private delAsyncJobExecute m_Executor;

		public clsAsyncJob(int priority, string name, delAsyncJobExecute executor)
		{
			Name = name;
			m_Executor = executor;
		}

		public string Name { get; private set; }

		internal void Execute()
		{
			try { m_Executor(this, false); }
			catch (Exception) { }
		}
	}

	/// <summary>Runs queued jobs in order on one thread of its own that runs a message loop.</summary>
	public class clsJobManager : IDisposable
	{
		private object m_Lock = new object();
		private Control m_Invoker;
		private bool m_Disposed;

		public bool QueueJob(clsAsyncJob job)
		{
			lock (m_Lock)
			{
				if (m_Disposed)
					return false;
				if (m_Invoker == null)
				{
					ManualResetEvent ready = new ManualResetEvent(false);
					Thread thread = new Thread(() => Run(ready)) { IsBackground = true, Name = "JobManager" };
					thread.SetApartmentState(ApartmentState.STA);
					thread.Start();
					ready.WaitOne();
				}
				m_Invoker.BeginInvoke(new MethodInvoker(job.Execute));
			}
			return true;
		}

		private void Run(ManualResetEvent ready)
		{
			m_Invoker = new Control();
			m_Invoker.CreateControl();
			ready.Set();
			Application.Run();
		}

		public void Dispose()
		{
			lock (m_Lock)
			{
				m_Disposed = true;
				if (m_Invoker != null)
					m_Invoker.BeginInvoke(new MethodInvoker(Application.ExitThread));
			}
		}
	}
}

namespace CodeWrights.SDKModule.LabelModule
{
	/// <summary>The framework's label module type; the labels themselves come from PacResource here.</summary>
	public class LabelModuleBase { }
}

namespace XPComponent.CustomSDK1Manager
{
	/// <summary>Starts SDK modules by creating their type.</summary>
	public class XPCustomManager : IComponent, ICompModuleProvider2
	{
		private Dictionary<string, object> m_Modules = new Dictionary<string, object>();

		public bool StartModule(string name, Type moduleType, string parameter, int flags)
		{
			m_Modules[name] = Activator.CreateInstance(moduleType);
			return true;
		}
	}
}
