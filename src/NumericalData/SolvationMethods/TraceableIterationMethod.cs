/*
 * Base class for iteration methods whose runs are measured: TraceSolve repeats the subclass's Step
 * until the largest component change drops below the accuracy or the iteration cap is hit. Around
 * the loop it records wall time with a Stopwatch and the bytes allocated on the calling thread,
 * and it packs both with the result into a DiagnosticsAnswer.
 */
using System;
using System.Diagnostics;
using NumericalData.Systems;

namespace NumericalData.SolvationMethods
{
    /// <summary>
    /// Метод итераций, решение которого замеряется по времени и памяти.
    /// </summary>
    [Serializable]
    public abstract class TraceableIterationMethod : IterationMethod
    {
        /// <summary>
        /// Одна итерация: новое приближение по текущему x.
        /// </summary>
        protected abstract Vector Step(SLAE slae, Vector x);

        public DiagnosticsAnswer TraceSolve(SLAE slae, double accuracy, bool startVectorIsZero, int maxIterations)
        {
            long allocatedBefore = GC.GetAllocatedBytesForCurrentThread();
            Stopwatch stopwatch = Stopwatch.StartNew();
            // With a non-zero start, b itself is the first approximation; Step never writes into
            // x, so b is not modified.
            Vector x = startVectorIsZero ? new Vector(new double[slae.InitialVector.Size]) : slae.InitialVector;
            // Starting at MaxValue forces at least one step whenever maxIterations is positive;
            // with maxIterations 0 the answer has 0 iterations and error MaxValue.
            double error = double.MaxValue;
            int iterations = 0;
            while (iterations < maxIterations && error >= accuracy)
            {
                Vector next = Step(slae, x);
                error = 0.0;
                for (int i = 0; i < x.Size; i++)
                {
                    // The error is the max-norm of the change: from (1, 2) to (1.5, 1.8) it is
                    // max(0.5, 0.2) = 0.5.
                    error = Math.Max(error, Math.Abs(next[i] - x[i]));
                }
                x = next;
                iterations++;
            }
            stopwatch.Stop();
            return new DiagnosticsAnswer(new Answer(x, iterations, error, accuracy), stopwatch.Elapsed,
                GC.GetAllocatedBytesForCurrentThread() - allocatedBefore);
        }
    }
}
