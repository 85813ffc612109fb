/*
 * Jacobi iteration: every new component is computed only from the previous approximation, so the
 * rows of one step do not depend on each other.
 */
using System;
using NumericalData.Attributes;
using NumericalData.SolvationMethods.Async;
using NumericalData.Systems;

namespace NumericalData.SolvationMethods
{
    /// <summary>
    /// Метод Якоби.
    /// </summary>
    [Serializable]
    [SolvationMethodAnalysisWorkName("Jacobi")]
    public class Jacobi : TraceableIterationMethod, IAsyncSolvable<DiagnosticsAnswer>
    {
        protected override Vector Step(SLAE slae, Vector x)
        {
            SquareMatrix a = slae.Matrix;
            // A fresh array keeps x untouched during the sweep; every a[i,i] must be non-zero,
            // since each row divides by it.
            double[] next = new double[x.Size];
            for (int i = 0; i < x.Size; i++)
            {
                double sum = slae.InitialVector[i];
                for (int j = 0; j < x.Size; j++)
                {
                    if (j != i) sum -= a[i, j] * x[j];
                }
                next[i] = sum / a[i, i];
            }
            return new Vector(next);
        }
    }
}
