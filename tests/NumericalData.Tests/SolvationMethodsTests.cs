/*
 * Checks both iteration methods on a small system with a known exact solution, starting both from
 * zero and from b.
 */
using System;
using NumericalData.SolvationMethods;
using NumericalData.Systems;
using Xunit;

namespace NumericalData.Tests
{
    public class SolvationMethodsTests
    {
        [Fact]
        public void MethodsReachKnownSolutionFromZeroAndFromInitialVector()
        {
            // x = (1, 2, 3) solves this system.
            var slae = new SLAE(new SquareMatrix(new double[,] { { 4, 1, 0 }, { 1, 5, 2 }, { 0, 2, 6 } }), new Vector(6, 17, 22));
            foreach (var method in new TraceableIterationMethod[] { new Jacobi(), new GaussSeidel() })
            {
                foreach (bool startVectorIsZero in new[] { true, false })
                {
                    var answer = method.TraceSolve(slae, 1e-10, startVectorIsZero, 1000);
                    // A count below the cap of 1000 shows the loop stopped by accuracy rather than
                    // by the limit.
                    Assert.InRange(answer.Iterations, 2, 999);
                    Assert.True(answer.Error < 1e-10);
                    for (int i = 0; i < 3; i++)
                    {
                        Assert.Equal(i + 1.0, answer.Solution[i], 8);
                    }
                }
            }
        }
    }
}
