/*
 * Work unit a queue worker runs, plus an optional finish callback.
 */
using System;

namespace TQ
{
	public interface IThreadQueueTask
	{
		void Run();
		Action<object, EventArgs> TaskFinishedEvent { get; set; }
	}
}
