/*
 * Tests of the reflection helpers that find iteration methods, instantiate them by work name and
 * read marked answer properties into a name-to-string dictionary.
 */
using System;
using System.Linq;
using NumericalData.Reflection;
using NumericalData.SolvationMethods;
using NumericalData.Systems;
using Xunit;

namespace NumericalData.Tests
{
    /// <summary>
    /// A method of the test assembly: no work name, and every solve throws.
    /// </summary>
    public class ThrowingMethod : TraceableIterationMethod
    {
        /// <summary>
        /// Throwing from the first step makes every solve fail; the statistics tests use this to
        /// check the substitute answer for a failed solve.
        /// </summary>
        protected override Vector Step(SLAE slae, Vector x)
        {
            throw new InvalidOperationException();
        }
    }

    public class ReflectionTests
    {
        [Fact]
        public void GetIterationMethodsFindsLibraryMethodsAndAssemblyOwnOnes()
        {
            // The default scan yields only the library's two methods, while scanning the test
            // assembly yields only ThrowingMethod.
            Assert.Equal(new[] { typeof(GaussSeidel), typeof(Jacobi) },
                SolvationMethodsReflection.GetIterationMethods().OrderBy(t => t.Name));
            Assert.Equal(new[] { typeof(ThrowingMethod) },
                SolvationMethodsReflection.GetIterationMethods(typeof(ThrowingMethod).Assembly));
        }

        [Fact]
        public void AsyncableMethodsAreInstantiatedByWorkName()
        {
            // ThrowingMethod is neither found by the default scan nor marked as async-solvable, so
            // exactly the two library methods are expected.
            Assert.Equal(2, SolvationMethodsReflection.GetAsyncableTraceableIterationMethods().Length);
            var methods = SolvationMethodsReflection.GetAsyncableTraceableIterationMethodsDictionary();
            Assert.Equal(new[] { "Gauss-Seidel", "Jacobi" }, methods.Keys.OrderBy(k => k));
            Assert.IsType<Jacobi>(methods["Jacobi"]);
            Assert.IsType<GaussSeidel>(methods["Gauss-Seidel"]);
        }

        [Fact]
        public void WorkNameComesFromAttributeOrIsUnnamed()
        {
            Assert.Equal("Jacobi", new MethodInfoContainer(new Jacobi()).m_methWorkName);
            // Without SolvationMethodAnalysisWorkName the work name falls back to "Unnamed
            // Method".
            Assert.Equal("Unnamed Method", ReflectOps.GetWorkName(new ThrowingMethod()));
        }

        [Fact]
        public void NameValuesDictionaryHoldsMarkedPropertiesOnly()
        {
            var answer = new DiagnosticsAnswer(new Answer(new Vector(1.0), 7, 0.5, 0.1), TimeSpan.FromMilliseconds(3), 64);
            var values = AnswersReflection.GetNameValuesDictionary(answer);
            // Solution, Accuracy and the raw Elapsed are unmarked, leaving four entries; values
            // come from ToString in the current culture, so expectations are built the same way.
            Assert.Equal(4, values.Count);
            Assert.Equal("7", values["Iterations"]);
            Assert.Equal(0.5.ToString(), values["Error"]);
            Assert.Equal(3.0.ToString(), values["Time, ms"]);
            Assert.Equal("64", values["Memory, bytes"]);
        }
    }
}
