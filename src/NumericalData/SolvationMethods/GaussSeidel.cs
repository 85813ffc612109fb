/*
 * Gauss-Seidel iteration: each row is solved for its diagonal unknown using the newest values
 * available, so each step uses fresh values within the same sweep.
 */
using System;
using NumericalData.Attributes;
using NumericalData.SolvationMethods.Async;
using NumericalData.Systems;

namespace NumericalData.SolvationMethods
{
    /// <summary>
    /// Метод Гаусса-Зейделя: уже пересчитанные компоненты сразу идут в ход.
    /// </summary>
    [Serializable]
    [SolvationMethodAnalysisWorkName("Gauss-Seidel")]
    public class GaussSeidel : TraceableIterationMethod, IAsyncSolvable<DiagnosticsAnswer>
    {
        protected override Vector Step(SLAE slae, Vector x)
        {
            SquareMatrix a = slae.Matrix;
            // Cloning x and updating next in place means row i reads next[j] already recomputed
            // for j < i but old values for j > i; x itself stays unchanged for the caller's error
            // check.
            double[] next = (double[])x.elements.Clone();
            for (int i = 0; i < x.Size; i++)
            {
                double sum = slae.InitialVector[i];
                for (int j = 0; j < x.Size; j++)
                {
                    if (j != i) sum -= a[i, j] * next[j];
                }
                next[i] = sum / a[i, i];
            }
            return new Vector(next);
        }
    }
}
