using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Obridor.Shared.Core
{
	/// <summary>
	/// Summary description for AsyncProcess.
	/// </summary>
	public class AsyncProcess:IDisposable
	{
		private BackgroundWorker bgw;

		/// <summary>
		/// Initialises an execution of an async process
		/// </summary>
		/// <param name="dowork">The pointer to the work code</param>
		/// <param name="completed">The pointer to the code on completion</param>
		/// <param name="parameter">The Processing parameter container</param>
		public AsyncProcess(DoWorkEventHandler dowork, RunWorkerCompletedEventHandler completed, AsyncProcessParameterCollection parameter)
		{
			// The handlers must be attached before RunWorkerAsync, because the work starts inside
			// this constructor.
			bgw = new BackgroundWorker();
			bgw.DoWork +=dowork;
			bgw.RunWorkerCompleted+=completed;
			bgw.RunWorkerAsync(parameter);
		}
	
		public void Dispose()
		{
			// Disposing the worker does not stop work that is already running.
			bgw.Dispose();
		}
	}

	/// <summary>
	/// Collection for parameters to be passed into the asynchronous process
	/// </summary>
	[Serializable(), ComVisible(false)]
	public class AsyncProcessParameterCollection: Dictionary<string,object>
	{
		/// <summary>
		/// Keys use the default string comparer, so parameter names are case-sensitive.
		/// </summary>
		public AsyncProcessParameterCollection():base(){}
	}
}
