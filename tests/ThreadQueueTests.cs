/*
 * Tests a ThreadQueue built with a worker count. Each test adds work as plain delegates or as
 * GroupTask objects, then blocks on a ManualResetEventSlim that a completion callback sets. The
 * counters are shared with the worker threads, so they are updated with Interlocked and read with
 * Volatile. Every wait has a timeout, so a callback that never comes fails the test instead of
 * hanging it.
 */
using System;
using System.Threading;
using TQ;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GothicQuestVerwaltung.Tests
{
    public class ThreadQueueTests
    {
        /// <summary>
        /// Tasks that share the same AllTasksFinishedEvent delegate instance form one group, as the
        /// test with 50000 groups relies on.
        /// </summary>
        private class GroupTask : IThreadQueueTask, IThreadQueueAllTasksFinishedEvent
        {
            public Action<object, EventArgs> TaskFinishedEvent { get; set; }
            public Action<object, EventArgs> AllTasksFinishedEvent { get; set; }
            /// <summary>
            /// Run calls this. An exception it throws reaches the queue, which the failing-task
            /// test depends on.
            /// </summary>
            public Action Work;

            public void Run()
            {
                Work();
            }
        }

        [Fact]
        public void AllTasksRunAndTheQueueReportsWhenItIsDrained()
        {
            var tmpQueue = new ThreadQueue(3);
            var tmpDrained = new ManualResetEventSlim();
            var tmpCount = 0;
            var tmpCountAtDrain = -1;
            tmpQueue.AlleAufgabenBeendetEvent += (inSender, inArgs) =>
            {
                // The callback runs on a queue thread, so the count is read with Volatile rather
                // than as a plain local.
                tmpCountAtDrain = Volatile.Read(ref tmpCount);
                tmpDrained.Set();
            };
            // With 3 workers, the 5 ms sleeps make tasks overlap, so the drain event must wait for
            // all of them.
            for (int i = 0; i < 20; i++)
                tmpQueue.AddTask((inSender, inArgs) => { Thread.Sleep(5); Interlocked.Increment(ref tmpCount); });

            // Wait returns false after 20 seconds, which fails the assertion.
            Assert.True(tmpDrained.Wait(TimeSpan.FromSeconds(20)));
            Assert.Equal(20, tmpCountAtDrain);
        }

        [Fact]
        public void ASharedFinishedDelegateIsCalledOnceAfterTheLastTaskOfItsGroup()
        {
            var tmpQueue = new ThreadQueue(3);
            var tmpCount = 0;
            var tmpCalls = 0;
            var tmpCountAtCall = -1;
            var tmpDone = new ManualResetEventSlim();
            Action<object, EventArgs> tmpFinished = (inSender, inArgs) =>
            {
                tmpCountAtCall = Volatile.Read(ref tmpCount);
                Interlocked.Increment(ref tmpCalls);
                tmpDone.Set();
            };
            for (int i = 0; i < 6; i++)
                tmpQueue.AddTask(new GroupTask { AllTasksFinishedEvent = tmpFinished, Work = () => { Thread.Sleep(20); Interlocked.Increment(ref tmpCount); } });

            Assert.True(tmpDone.Wait(TimeSpan.FromSeconds(20)));
            // The pause gives a second, unwanted call time to raise tmpCalls before it is checked.
            Thread.Sleep(200);
            Assert.Equal(6, tmpCountAtCall);
            Assert.Equal(1, tmpCalls);
        }

        [Fact]
        public void GroupsAddedWhileOthersFinishAreEachReportedOnce()
        {
            var tmpQueue = new ThreadQueue(3);
            var tmpCalls = 0;
            // One counter per group, so a group reported twice is caught even if the total is
            // right.
            var tmpReported = new int[50000];
            var tmpDone = new ManualResetEventSlim();
            for (int tmpGroup = 0; tmpGroup < 50000; tmpGroup++)
            {
                // Capturing its own id gives each task a delegate of its own, so a group of its own.
                var tmpId = tmpGroup;
                Action<object, EventArgs> tmpFinished = (inSender, inArgs) =>
                {
                    Interlocked.Increment(ref tmpReported[tmpId]);
                    // Increment returns the new value, so only the 50000th call sets the event.
                    if (Interlocked.Increment(ref tmpCalls) == 50000)
                        tmpDone.Set();
                };
                tmpQueue.AddTask(new GroupTask { AllTasksFinishedEvent = tmpFinished, Work = () => { } });
            }

            tmpDone.Wait(TimeSpan.FromSeconds(20));
            // Duplicate late calls get time to land before the counts are asserted.
            Thread.Sleep(100);
            Assert.Equal(50000, tmpCalls);
            Assert.All(tmpReported, inCount => Assert.Equal(1, inCount));
        }

        [Fact]
        public void AFailingTaskEndsOnlyItselfAndItsGroupStillFinishes()
        {
            var tmpQueue = new ThreadQueue(2);
            var tmpCount = 0;
            var tmpDone = new ManualResetEventSlim();
            Action<object, EventArgs> tmpFinished = (inSender, inArgs) => tmpDone.Set();

            // Both tasks share tmpFinished. The event fires only if the group still completes
            // after this task throws.
            tmpQueue.AddTask(new GroupTask { AllTasksFinishedEvent = tmpFinished, Work = () => { Thread.Sleep(50); throw new InvalidOperationException("Fehler"); } });
            tmpQueue.AddTask(new GroupTask { AllTasksFinishedEvent = tmpFinished, Work = () => Interlocked.Increment(ref tmpCount) });

            Assert.True(tmpDone.Wait(TimeSpan.FromSeconds(20)));
            Assert.Equal(1, tmpCount);
        }
    }
}
