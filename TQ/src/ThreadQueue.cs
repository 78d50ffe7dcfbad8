using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Threading;

namespace TQ
{
	public class ThreadQueue
	{
		public delegate void SenderHandler(object sender, EventArgs e);
		public static int DefaultThreadCount = 8;

		private readonly object _locker = new object();
		private Thread[] threads;
		private object[] results;
		private int AliveCount = 0;
		private ConcurrentQueue<IThreadQueueTask> TaskQueue = new ConcurrentQueue<IThreadQueueTask>();
		/// <summary>
		/// Groups pending tasks by their shared all-finished delegate; the delegate fires once its
		/// list empties.
		/// </summary>
		private Dictionary<Action<object, EventArgs>, List<IThreadQueueTask>> TasksForDelegate = new Dictionary<Action<object, EventArgs>, List<IThreadQueueTask>>();
		private bool[] ThreadState = {};
		
		public event SenderHandler ArbeitBeendetEvent = null;
		public event SenderHandler AlleAufgabenBeendetEvent = null;
		
		private bool asleep = true;

		public ThreadQueue(int anzThreads)
		{
			setAnzThreads(anzThreads);
		}

		public static ThreadQueue GetInstance()
		{
			return ThreadQueueHelper.GetInstance();
		}
		public static ThreadQueue GetInstance(string inKey)
		{
			if (string.IsNullOrEmpty(inKey))
			{
				throw new Exception("Key cannot be Null or Empty");
			}
			return ThreadQueueHelper.GetInstance(inKey, ThreadQueue.DefaultThreadCount);
		}

		public void AddTask(Action<object, EventArgs> inEventFunction, object inSender = null, EventArgs inEventArgs = null, Action<object, EventArgs> inTaskFinishedEvent = null)
		{
			ControlEventTask task = new ControlEventTask(inEventFunction, inSender, inEventArgs, inTaskFinishedEvent);
			AddTask(task);
		}

		public void AddTask(IThreadQueueTask inTask)
		{
			lock(_locker)
			{
				AddAllTasksFinishedEvent(inTask);
				TaskQueue.Enqueue(inTask);
				_taskAdded();
			}
		}

		private void AddAllTasksFinishedEvent(IThreadQueueTask inTask)
		{
			if (!(inTask is IThreadQueueAllTasksFinishedEvent allTasksFinishedEvent))
				return;
				
			if (allTasksFinishedEvent.AllTasksFinishedEvent != null)
			{
				Action<object,EventArgs> func = allTasksFinishedEvent.AllTasksFinishedEvent;
				if(!TasksForDelegate.TryGetValue(func, out List<IThreadQueueTask> value))
				{
					value = new List<IThreadQueueTask>();
					TasksForDelegate.Add(func, value);
				}
				value.Add(inTask);
			}
			
		}

		private void _taskAdded()
		{
			// Only wakes threads when some are marked idle; all idle slots are marked busy before
			// they actually wake.
			if(AliveCount < ThreadState.Length)
			{
				lock(ThreadState)
					for (int i = 0; i < ThreadState.Length; i++)
					{
						if (!ThreadState[i])
                        {
							// Interrupt breaks the idle Sleep in run, so an idle worker picks the
							// new task up at once.
							threads[i].Interrupt();
							ThreadState[i] = true;
                        }
					}
			}
		}

		public void AddAllTasksFinishedEvent(Action<object, EventArgs> inFunction)
		{
			int hash = inFunction.GetHashCode();		
		}
		
		public void run()
		{
			// The slot index comes from the thread name "i:Thread" set in setAnzThreads.
			int id = getId();
			while (true)
			{
				IThreadQueueTask task = null;
				lock (_locker)
				{
					if (TaskQueue.Count > 0)
					{
						TaskQueue.TryDequeue(out task);
					}
				}
				if (task == null)
				{
					try
					{
						lock(ThreadState)
						{
							// A task added since the dequeue above is taken now; a later one finds
							// this slot idle in _taskAdded and interrupts the wait below.
							if (!TaskQueue.IsEmpty)
								continue;
							// Runs before this thread marks itself idle, so exactly one busy slot
							// means this is the last worker and the queue is drained.
							if(allAsleep())
							{
								AlleAufgabenBeendetEvent?.Invoke(this, new EventArgs());
							}
							ThreadState[id] = false;
							AliveCount--;
						}
						// Idle wait until _taskAdded interrupts it; the ThreadInterruptedException
						// is swallowed below.
						System.Threading.Thread.Sleep(Timeout.Infinite);
					}
					catch(Exception ex)
					{

					}
					lock(ThreadState)
					{
						ThreadState[id] = true;
						AliveCount++;
					}
				}
				else
				{
					try
					{
						task.Run();
					}
					catch (Exception ex)
					{
						// A failing task ends only itself; the worker and the task's group go on.
					}
					Action<object, EventArgs> allFinishedEvent = (task as IThreadQueueAllTasksFinishedEvent)?.AllTasksFinishedEvent;
					if (allFinishedEvent!=null)
					{
						bool groupFinished = false;
						// The same lock as AddTask, which adds to the groups.
						lock (_locker)
						{
							if (TasksForDelegate.TryGetValue(allFinishedEvent, out List<IThreadQueueTask> list))
							{
								// Removal happens after Run, so the all-finished delegate fires
								// only after every task in its group has completed, on the last
								// finishing worker thread.
								list.Remove(task);
								if (list.Count == 0)
								{
									TasksForDelegate.Remove(allFinishedEvent);
									groupFinished = true;
								}
							}
						}
						// Called outside the lock, so the delegate may add tasks or wait for
						// another thread that does.
						if (groupFinished)
							allFinishedEvent(task, new EventArgs());
					}
				}
			}
		}

		private bool allAsleep()
		{
			int busyCount = 0;
			lock (ThreadState)
				for (int i = 0; i < ThreadState.Length; i++)
				if (ThreadState[i])
					busyCount++;
			// Counts busy slots; true when only the calling thread is still busy.
			return busyCount==1;
		}

		private int getId()
		{
			string[] nameParts = Thread.CurrentThread.Name.Split(':');
			Int32.TryParse(nameParts[0], out int ret);
			return ret;
		}

		internal void setAnzThreads(int anz)
		{
			threads = new Thread[anz];
			lock(ThreadState)
				ThreadState = new bool[anz];
			for (int i = 0; i < anz; i++ )
			{
				threads[i] = new Thread(this.run);
				threads[i].IsBackground = true;
				threads[i].Name = i+":Thread";
				threads[i].Start();
				// Slots start idle, so the first AddTask interrupts every thread; a thread that
				// reaches run's Sleep after the interrupt still wakes immediately.
				ThreadState[i] = false;
			}
			// Waits until every thread is in its idle wait, so no interrupt from the first AddTask
			// is left pending in a thread that then runs a task.
			while (AliveCount > -anz)
				Thread.Sleep(1);
		}

    }

	internal class ThreadQueueHelper
	{
		static Dictionary<string, ThreadQueue> instances = new Dictionary<string, ThreadQueue>();

		/// <summary>
		/// Shared pools are created on first request per key and reused afterwards; the
		/// parameterless overload uses the empty key with 32 threads.
		/// </summary>
		internal static ThreadQueue GetInstance(string inKey = "", int inThreadCount = 32)
		{
			if(!instances.TryGetValue(inKey, out ThreadQueue q))
			{
				q = new ThreadQueue(inThreadCount);
				instances.Add(inKey,q);
			}
			return q;
		}
	}
}
