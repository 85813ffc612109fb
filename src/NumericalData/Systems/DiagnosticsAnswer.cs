/*
 * Extends an answer with the measured solve time and allocated bytes, which are marked for
 * statistics alongside the inherited iterations and error.
 */
using System;
using NumericalData.Attributes;

namespace NumericalData.Systems
{
    /// <summary>
    /// Ответ вместе со временем решения и выделенной при решении памятью.
    /// </summary>
    [Serializable]
    public class DiagnosticsAnswer : Answer
    {
        public TimeSpan Elapsed { get; private set; }

        [PropertyAnalysisWorkName("Time, ms")]
        public double ElapsedMilliseconds
        {
            // The raw TimeSpan is unmarked; this derived double is what reaches the statistics,
            // e.g. 3 ms gives 3.0.
            get { return Elapsed.TotalMilliseconds; }
        }

        [PropertyAnalysisWorkName("Memory, bytes")]
        public long AllocatedBytes { get; private set; }

        /// <summary>
        /// Copies the four values of the given answer instead of keeping a reference to it.
        /// </summary>
        public DiagnosticsAnswer(Answer answer, TimeSpan elapsed, long allocatedBytes)
            : base(answer.Solution, answer.Iterations, answer.Error, answer.Accuracy)
        {
            Elapsed = elapsed;
            AllocatedBytes = allocatedBytes;
        }
    }
}
