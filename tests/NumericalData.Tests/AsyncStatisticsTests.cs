/*
 * Runs the asynchronous statistics with Jacobi and checks that each run ends in exactly one of the
 * success, failure or cancel callbacks and that a successful run matches the synchronous result.
 */
using System;
using System.Linq;
using System.Threading;
using NumericalData.SolvationMethods;
using NumericalData.Statistics;
using Xunit;

namespace NumericalData.Tests
{
    public class AsyncStatisticsTests
    {
        /// <summary>
        /// The callbacks may run on another thread, so the counters are increased with Interlocked
        /// and the first callback signals done.
        /// </summary>
        private int successes, failures, cancels;
        private StatisticsContainer[] result;
        private Exception error;
        private readonly ManualResetEventSlim done = new ManualResetEventSlim();

        private CancellationTokenSource Start(int minSize, int maxSize, Action<int, int, object> watcher)
        {
            return SystemsSolvationsStatistics.AsyncGetStatisticsForFunctions(
                minSize, maxSize, 2, 1e-8, 1000, true, watcher, null, new TraceableIterationMethod[] { new Jacobi() },
                s => { result = s; Interlocked.Increment(ref successes); done.Set(); },
                e => { error = e; Interlocked.Increment(ref failures); done.Set(); },
                c => { Interlocked.Increment(ref cancels); done.Set(); });
        }

        private void AwaitCallbacks(int successes, int failures, int cancels)
        {
            Assert.True(done.Wait(10000));
            // The pause gives a second, unexpected callback time to arrive and be counted before
            // the three counters are compared.
            Thread.Sleep(200);
            Assert.Equal(new[] { successes, failures, cancels }, new[] { this.successes, this.failures, this.cancels });
        }

        [Fact]
        public void SuccessGivesTheSynchronousResult()
        {
            Start(3, 4, (size, system, refresher) => { });
            AwaitCallbacks(1, 0, 0);
            // Generated systems depend only on their arguments, so the synchronous run with the
            // same arguments must give the same iteration averages.
            var expected = SystemsSolvationsStatistics.GetStatisticsForFunctions(
                3, 4, 2, 1e-8, 1000, true, (size, system, refresher) => { }, null, new TraceableIterationMethod[] { new Jacobi() });
            Assert.Equal(expected[0].GetByName("Iterations").Item1.Select(p => p.Y), result[0].GetByName("Iterations").Item1.Select(p => p.Y));
        }

        [Fact]
        public void FailureGetsTheRunsException()
        {
            // A minimum size of 5 above the maximum of 3 makes the run fail, and the test expects
            // that exception in the failure callback.
            Start(5, 3, (size, system, refresher) => { });
            AwaitCallbacks(0, 1, 0);
            Assert.IsType<ArgumentOutOfRangeException>(error);
        }

        [Fact]
        public void CancelDuringTheRunEndsInCancelOnly()
        {
            var running = new ManualResetEventSlim();
            var cancelled = new ManualResetEventSlim();
            // The run waits in its progress callback, so the start must have returned first.
            var source = Start(3, 4, (size, system, refresher) => { running.Set(); cancelled.Wait(5000); });
            // The run now blocks inside its progress callback, so Cancel lands during the run;
            // releasing it afterwards must lead to the cancel callback only.
            Assert.True(running.Wait(5000));
            source.Cancel();
            cancelled.Set();
            AwaitCallbacks(0, 0, 1);
        }
    }
}
