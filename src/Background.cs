/*
 * Runs work on a BackgroundWorker thread and returns at once; when work finishes, it calls
 * onSuccess, or onError with whatever exception work threw.
 */
using System;
using System.ComponentModel;

namespace Zenranix.RALMETIX
{
	public static class Background
	{
		public static void Do (Action work, Action onSuccess, Action<Exception> onError)
		{
			var worker = new BackgroundWorker();
			
			worker.DoWork += (object s, DoWorkEventArgs e) => {
				work();
			};
			worker.RunWorkerCompleted += (object s, RunWorkerCompletedEventArgs e) => {
				// BackgroundWorker catches an exception thrown by work and puts it in e.Error, so
				// it never propagates from DoWork.
				if (e.Error == null) {
					onSuccess();
				} else {
					onError(e.Error);
				}
			};
			
			worker.RunWorkerAsync();
		}
	}
}
