/*
 * Tests of statistics: averages and deviations per system size from lists of answers, rejection of
 * answers with a non-numeric marked property, and a full run where every method solves every
 * generated system.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NumericalData.Attributes;
using NumericalData.Exceptions;
using NumericalData.SolvationMethods;
using NumericalData.Statistics;
using NumericalData.Systems;
using Xunit;

namespace NumericalData.Tests
{
    /// <summary>
    /// Its only marked property is a string, which cannot be turned into a number, so statistics
    /// over it must throw.
    /// </summary>
    public class TextAnswer : BaseAnswer
    {
        [PropertyAnalysisWorkName("Text")]
        public string Text
        {
            get { return "abc"; }
        }
    }

    public class StatisticsTests
    {
        private static Answer Iterations(int iterations)
        {
            return new Answer(new Vector(0.0), iterations, 0.1, 0.01);
        }

        [Fact]
        public void CalculateStatisticsGivesAverageAndDeviationPerSize()
        {
            var answers = new List<List<Answer>>
            {
                new List<Answer> { Iterations(1), Iterations(3) },
                new List<Answer> { Iterations(12), Iterations(12), Iterations(12) }
            };
            // The outer list holds one list of answers per size, numbered from the given 3, so the
            // points get X values 3 and 4.
            var container = MethodsStatistics.CalculateStatistics(answers, new Jacobi(), 3);

            Assert.Equal("Jacobi", container.m_methName);
            Assert.Equal("Iterations", container[0].Item1);
            var iterations = container.GetByName("Iterations");
            Assert.Equal(new[] { 3.0, 4.0 }, iterations.Item1.Select(p => p.X));
            // Size 3 averages (1 + 3) / 2 = 2; equal values at size 4 average 12 with deviation 0.
            Assert.Equal(new[] { 2.0, 12.0 }, iterations.Item1.Select(p => p.Y));
            // A deviation of 1 for {1, 3} means the mean squared distance is divided by the count:
            // ((1-2)² + (3-2)²) / 2 = 1.
            Assert.Equal(new[] { 1.0, 0.0 }, iterations.Item2.Select(p => p.Y));
            // Equal errors of 0.1 round to a slightly negative variance.
            Assert.Equal(new[] { 0.0, 0.0 }, container.GetByName("Error").Item2.Select(p => p.Y));
            // An unknown property name yields empty point sets instead of throwing.
            Assert.Empty(container.GetByName("Unknown").Item1);
        }

        [Fact]
        public void CalculateStatisticsRefusesPropertyThatIsNotANumber()
        {
            var answers = new List<List<TextAnswer>> { new List<TextAnswer> { new TextAnswer() } };
            Assert.Throws<StatisticsAnswerHasInconvertibleProperties>(
                () => MethodsStatistics.CalculateStatistics(answers, new Jacobi(), 1));
        }

        [Fact]
        public void GetStatisticsForFunctionsSolvesEverySystemWithEveryMethod()
        {
            var watched = new List<Tuple<int, int>>();
            var methods = new TraceableIterationMethod[] { new Jacobi(), new GaussSeidel(), new ThrowingMethod() };
            var statistics = SystemsSolvationsStatistics.GetStatisticsForFunctions(
                3, 5, 2, 1e-8, 1000, true, (size, system, refresher) => watched.Add(Tuple.Create(size, system)), null, methods);

            // Three sizes with two systems each give six watcher calls, one per system rather than
            // one per method; the last is size 5, system 2, so systems are numbered from 1.
            Assert.Equal(6, watched.Count);
            Assert.Equal(Tuple.Create(5, 2), watched.Last());
            // Statistics come back in the order of the methods passed in, with the fallback name
            // for the unattributed method.
            Assert.Equal(new[] { "Jacobi", "Gauss-Seidel", "Unnamed Method" }, statistics.Select(s => s.m_methName));
            foreach (var solved in statistics.Take(2))
            {
                Assert.Equal(new[] { 3.0, 4.0, 5.0 }, solved.GetByName("Iterations").Item1.Select(p => p.X));
                Assert.All(solved.GetByName("Error").Item1, p => Assert.True(p.Y < 1e-8));
            }
            // A solve that throws gives a substitute answer with the iteration cap.
            Assert.All(statistics[2].GetByName("Iterations").Item1, p => Assert.Equal(1000.0, p.Y));
        }
    }
}
