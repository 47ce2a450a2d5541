/*
 * Tests the Prague coordinate round trip through CoordinateConverter, BlockingQueue waiting, order
 * and search, ResourcePool tracking and wake-up, and ThreadWorker results, errors, cancel, abort,
 * several waiters and a restart from the completed handler.
 */
using System;
using System.ComponentModel;
using System.Threading;
using GisCore.Utils;
using Xunit;

namespace GisCore.Tests
{
    public class CoordinateTests
    {
        [Fact]
        public void PragueConvertsToJtskAndBack()
        {
            // Longitude comes first, then latitude, as in the CoordinateExample usage.
            double[] wgs = { 14.4213, 50.0875 };

            double[] jtsk = CoordinateConverter.WGSToJtskConvert(wgs);
            // The expected S-JTSK values allow 2 units either way.
            Assert.InRange(jtsk[0], 742806 - 2, 742806 + 2);
            Assert.InRange(jtsk[1], 1043009 - 2, 1043009 + 2);

            double[] back = CoordinateConverter.JtskToWGSConvert(jtsk);
            // Converting back must give the input again within 1e-6 degrees.
            Assert.InRange(back[0], wgs[0] - 1e-6, wgs[0] + 1e-6);
            Assert.InRange(back[1], wgs[1] - 1e-6, wgs[1] + 1e-6);
        }
    }

    public class QueueAndPoolTests
    {
        /// <summary>
        /// CompareTo returns 0 only for 2, and Contains treats 0 as a match.
        /// </summary>
        private class Equals2 : IComparable<int>
        {
            public int CompareTo(int other) { return other == 2 ? 0 : 1; }
        }

        [Fact]
        public void BlockingQueueWaitsAndKeepsOrder()
        {
            // The producer sleeps 100 ms, so Get below blocks on an empty queue before anything is
            // enqueued.
            var queue = new BlockingQueue<int>();
            var producer = new Thread(() =>
            {
                Thread.Sleep(100);
                queue.Enqueue(1);
                queue.Enqueue(2);
                queue.Enqueue(3);
            });
            producer.Start();

            // Get returns and removes the oldest item, so the order is 1, 2, 3.
            Assert.Equal(1, queue.Get());
            // Join makes sure 2 and 3 are queued before Contains searches.
            producer.Join();
            Assert.True(queue.Contains(new Equals2()));
            Assert.Equal(2, queue.Get());
            Assert.Equal(3, queue.Get());
            // Once 2 has been removed, the search finds no match.
            Assert.False(queue.Contains(new Equals2()));
        }

        [Fact]
        public void PoolTracksHandedOutResources()
        {
            var pool = new ResourcePool<string>();
            pool.Add("a");

            // A resource that has been handed out is still counted by Contains.
            string resource = pool.Get();
            Assert.Equal("a", resource);
            Assert.True(pool.Contains(resource));
            // Release returns false for a value the pool never handed out and true for one it did.
            Assert.False(pool.Release("never handed out"));
            Assert.True(pool.Release(resource));
        }

        [Fact]
        public void AddWakesGetWhileAnotherThreadWaits()
        {
            var pool = new ResourcePool<string>();
            // One thread is already blocked in Wait before the getter starts; Add must still wake
            // the waiting Get.
            var waiter = new Thread(pool.Wait) { IsBackground = true };
            waiter.Start();
            Thread.Sleep(100);
            string taken = null;
            var getter = new Thread(() => taken = pool.Get()) { IsBackground = true };
            getter.Start();
            Thread.Sleep(100);

            pool.Add("a");

            // The join timeout makes a Get that never wakes fail the test instead of hanging it.
            Assert.True(getter.Join(5000));
            Assert.Equal("a", taken);
        }
    }

    public class ThreadWorkerTests
    {
        /// <summary>
        /// Runs one job to the end: the started event makes afterStart act on a running job, Wait
        /// blocks until the job finishes, and the completed arguments are returned.
        /// </summary>
        private static RunWorkerCompletedEventArgs RunToEnd(DoWorkEventHandler work, Action<ThreadWorker> afterStart)
        {
            var worker = new ThreadWorker();
            var started = new ManualResetEvent(false);
            RunWorkerCompletedEventArgs completed = null;
            worker.DoWork += (s, e) => { started.Set(); work(s, e); };
            worker.RunWorkerCompleted += (s, e) => completed = e;

            // The worker is passed as the argument so DoWork can read CancellationPending; the
            // call returns true when the run starts.
            Assert.True(worker.RunWorkerAsync(worker));
            Assert.True(started.WaitOne(5000));
            afterStart(worker);
            worker.Wait();

            Assert.False(worker.IsBusy);
            return completed;
        }

        [Fact]
        public void CompletedCarriesResult()
        {
            // A Result set in DoWork reaches the completed arguments, with no Error.
            var completed = RunToEnd((s, e) => e.Result = 42, w => { });
            Assert.Null(completed.Error);
            Assert.Equal(42, completed.Result);
        }

        [Fact]
        public void ExceptionArrivesAsError()
        {
            // The exception does not escape the worker thread; it arrives as Error.
            var completed = RunToEnd((s, e) => { throw new InvalidOperationException("boom"); }, w => { });
            Assert.IsType<InvalidOperationException>(completed.Error);
        }

        [Fact]
        public void CancelEndsWatchingJob()
        {
            // The job polls CancellationPending every 10 ms, so Cancel ends it, and completion
            // reports Cancelled.
            var completed = RunToEnd((s, e) =>
            {
                var worker = (ThreadWorker)e.Argument;
                while (!worker.CancellationPending) Thread.Sleep(10);
            }, w => w.Cancel());
            Assert.True(completed.Cancelled);
        }

        [Fact]
        public void EveryWaitingThreadWakesAtTheEnd()
        {
            var gate = new ManualResetEvent(false);
            var worker = new ThreadWorker();
            // The gate holds the job open, so both threads are blocked in Wait when it is
            // released.
            worker.DoWork += (s, e) => gate.WaitOne();
            worker.RunWorkerAsync();
            var waiters = new[] { new Thread(worker.Wait) { IsBackground = true }, new Thread(worker.Wait) { IsBackground = true } };
            foreach (var waiter in waiters) waiter.Start();
            Thread.Sleep(200);

            gate.Set();

            foreach (var waiter in waiters) Assert.True(waiter.Join(5000));
        }

        [Fact]
        public void CompletedHandlerCanStartTheNextRun()
        {
            var worker = new ThreadWorker();
            var runs = new CountdownEvent(2);
            worker.DoWork += (s, e) => runs.Signal();
            // After the first run CurrentCount is 1, so the handler starts a second run; after
            // that run it is 0, and no third run starts.
            worker.RunWorkerCompleted += (s, e) => { if (runs.CurrentCount > 0) worker.RunWorkerAsync(); };

            worker.RunWorkerAsync();

            Assert.True(runs.Wait(5000));
        }

        [Fact]
        public void AbortEndsLongJob()
        {
            // The job sleeps 60 s and never polls, so only Abort can end it; completion still
            // reports Cancelled.
            var completed = RunToEnd((s, e) => Thread.Sleep(60000), w => w.Abort());
            Assert.True(completed.Cancelled);
        }
    }
}
