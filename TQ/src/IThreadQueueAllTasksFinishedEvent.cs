/*
 * Marks a task whose callback fires once every task sharing it finishes.
 */
using System;

namespace TQ
{
	public interface IThreadQueueAllTasksFinishedEvent
	{
		Action<object, EventArgs> AllTasksFinishedEvent { get; set; }
	}
}
