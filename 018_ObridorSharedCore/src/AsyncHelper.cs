using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obridor.Shared.Core
{
	/// <summary>
	/// Provides a comnfiguration for async process request.
	/// </summary>
	public static class AsyncHelper
	{
		/// <summary>
		/// TaskScheduler.Default runs the delegate on the thread pool, so blocking on it does not
		/// need the caller's synchronization context to finish. GetAwaiter().GetResult() rethrows
		/// the original exception rather than an AggregateException.
		/// </summary>
		private static readonly TaskFactory _taskFactory = new TaskFactory(
			  CancellationToken.None,
			  TaskCreationOptions.None,
			  TaskContinuationOptions.None,
			  TaskScheduler.Default);

		/// <summary>
		/// This can will allow an asynchronous method to adopt a syn process.
		/// The "Wait" and "Result" cause a dead locked issue within the Thread management
		/// of Dot.net.
		/// </summary>
		/// <param name="task"></param>
		public static void RunSync(Func<Task> task)
			=> _taskFactory.StartNew(task).Unwrap().GetAwaiter().GetResult();

		/// <summary>
		/// This can will allow an asynchronous method to adopt a syn process.
		/// The "Wait" and "Result" cause a dead locked issue within the Thread management
		/// of Dot.net.
		/// </summary>
		/// <typeparam name="TResult"></typeparam>
		/// <param name="task"></param>
		/// <returns></returns>
		public static TResult RunSync<TResult>(Func<Task<TResult>> task)
			=> _taskFactory.StartNew(task).Unwrap().GetAwaiter().GetResult();
	}
}
