/*
 * Result of one iterative solve; only Iterations and Error carry the marker attribute, so only
 * they enter the statistics.
 */
using System;
using NumericalData.Attributes;

namespace NumericalData.Systems
{
    /// <summary>
    /// Решение СЛАУ итерационным методом.
    /// </summary>
    [Serializable]
    public class Answer : BaseAnswer
    {
        /// <summary>
        /// The final approximation and the requested Accuracy are kept for callers but are not
        /// marked, so the statistics skip them.
        /// </summary>
        public Vector Solution { get; private set; }

        [PropertyAnalysisWorkName("Iterations")]
        public int Iterations { get; private set; }

        /// <summary>
        /// Изменение решения на последней итерации.
        /// </summary>
        [PropertyAnalysisWorkName("Error")]
        public double Error { get; private set; }

        public double Accuracy { get; private set; }

        public Answer(Vector solution, int iterations, double error, double accuracy)
        {
            Solution = solution;
            Iterations = iterations;
            Error = error;
            Accuracy = accuracy;
        }
    }
}
