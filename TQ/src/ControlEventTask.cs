/*
 * Wraps a delegate with its sender and arguments as a queue task. Run calls the delegate on the
 * worker thread, then passes the finish callback to the sender control's thread.
 */
using System;
using System.Windows.Forms;

namespace TQ
{
	public class ControlEventTask : IThreadQueueTask
	{
		public Action<object, EventArgs> TaskFinishedEvent { get; set; }

		private object Sender;
		private EventArgs EventArgs;
		private Action<object, EventArgs> EventFunction;
		
		public ControlEventTask(Action<object, EventArgs> inEventFunction, object inSender, EventArgs inEventArgs, Action<object, EventArgs> inTaskFinishedEvent)
		{
			EventFunction = inEventFunction;
			Sender = inSender;
			EventArgs = inEventArgs;
			TaskFinishedEvent = inTaskFinishedEvent;
		}

		public void Run()
		{
			Control control = Sender as Control;
			EventFunction(Sender, EventArgs);
			if (TaskFinishedEvent !=null)
			{
				// Invoke blocks the worker until the control's UI thread has run the callback, so
				// the sender must then be a Control.
				control.Invoke(TaskFinishedEvent, Sender, EventArgs);
			}
		}
	}
}
