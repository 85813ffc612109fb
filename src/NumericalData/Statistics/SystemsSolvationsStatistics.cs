/*
 * Benchmarks iteration methods: for every dimension in a range it generates a number of systems,
 * solves each with every method, and reduces the answers to one StatisticsContainer per method.
 * The synchronous entry fixes the matrix factory, and the asynchronous entry wraps the same call
 * in an F# async workflow on the thread pool, reporting through success, failure and cancel
 * callbacks. A watcher callback is told after each system so a caller can show progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using NumericalData.SolvationMethods;
using NumericalData.Systems;
using Solvation.Analysis;

namespace NumericalData.Statistics
{
    [Serializable]
    public class SystemsSolvationsStatistics
    {
        /// <summary>
        /// Results come back in the same order as methods.
        /// </summary>
        public static StatisticsContainer[] GetStatisticsForFunctions(
            int minDimention,
            int maxDimention,
            int amountOfSystemsPerDimention,
            double accuracy,
            int maxIterations,
            bool startVectorIsZero,
            Action<int, int, object> intermediateWatcher,
            object refresher,
            TraceableIterationMethod[] methods)
        {
            return GetStatisticsForTraceableIterationMethods(
                minDimention,
                maxDimention,
                amountOfSystemsPerDimention,
                accuracy,
                methods,
                maxIterations,
                startVectorIsZero,
                new SolvationWorkflow.DiagonallyDominantMatrixFactory(),
                intermediateWatcher,
                refresher);
        }

        /// <summary>
        /// Returns at once with the token source that controls the run; the result reaches
        /// asyncSuccess, an exception thrown during the run reaches asyncFail, and cancellation
        /// reaches asyncCancel.
        /// </summary>
        public static CancellationTokenSource AsyncGetStatisticsForFunctions(
            int minDimention,
            int maxDimention,
            int amountOfSystemsPerDimention,
            double accuracy,
            int maxIterations,
            bool startVectorIsZero,
            Action<int, int, object> intermediateWatcher,
            object refresher,
            TraceableIterationMethod[] methods,
            Action<StatisticsContainer[]> asyncSuccess,
            Action<Exception> asyncFail,
            Action<OperationCanceledException> asyncCancel)
        {
            // StartWithContinuations takes F# functions, so the three delegates are wrapped first.
            var asyncS = FuncConvert.FromAction(asyncSuccess);
            var asyncF = FuncConvert.FromAction(asyncFail);
            var asyncC = FuncConvert.FromAction(asyncCancel);
            FSharpFunc<TraceableIterationMethod[], FSharpAsync<StatisticsContainer[]>> asyncComputer =
                FuncConvert.ToFSharpFunc<TraceableIterationMethod[], FSharpAsync<StatisticsContainer[]>>(
                (meths) =>
                    {
                        var asyncBuilder = ExtraTopLevelOperators.DefaultAsyncBuilder;
                        return
                                asyncBuilder.Bind(FSharpAsync.SwitchToThreadPool(), FuncConvert.ToFSharpFunc<Unit, FSharpAsync<StatisticsContainer[]>>((unit) =>
                                                       {
                                                           // All the work runs on a thread-pool thread, so the
                                                           // start returns at once.
                                                           StatisticsContainer[] result =
                                                               GetStatisticsForFunctions(minDimention, maxDimention, amountOfSystemsPerDimention,
                                                                   accuracy, maxIterations, startVectorIsZero,
                                                                   intermediateWatcher, refresher, meths);
                                                           // A cancel made while it ran is noticed here.
                                                           return new SolvationWorkflow.AsyncYieldContinuation(asyncBuilder).Invoke(result);
                                                       }));
                    });

            // The caller cancels through the returned source, whose token is handed to the
            // workflow as its cancellation token.
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            FSharpAsync.StartWithContinuations(asyncComputer.Invoke(methods), asyncS, asyncF, asyncC, FSharpOption<CancellationToken>.Some(cancellationTokenSource.Token));
            return cancellationTokenSource;
        }

        internal static StatisticsContainer[] GetStatisticsForTraceableIterationMethods(
            int minDim,
            int maxDim,
            int sysPerDim,
            double accur,
            TraceableIterationMethod[] methods,
            int maxIterations,
            bool startVectorIsZero,
            FSharpFunc<int, FSharpFunc<double, SquareMatrix>> matrGenMethod,
            Action<int, int, object> intermediateWatcher,
            object refresher)
        {
            /// 1. Объявления функции решения СЛАУ и матриц.
            FSharpFunc<SLAE, FSharpFunc<double, FSharpFunc<bool, FSharpFunc<int, FSharpFunc<TraceableIterationMethod, DiagnosticsAnswer>>>>> solvationMethod =
                new SolvationWorkflow.TimedSolveInvoker();

            // Builds one list per method per dimension index; e.g. minDim 3 and maxDim 5 give
            // three lists per method, with index 0 for dimension 3. Math.Max keeps the count at
            // zero when maxDim is below minDim, and the loops then do nothing.
            List<List<DiagnosticsAnswer>>[] answers = methods.Select(
                (method) =>
                    Enumerable.Range(minDim, Math.Max(0, maxDim - minDim + 1))
                        .Select((dimention) => new List<DiagnosticsAnswer>())
                        .ToList()).ToArray();

            /// 2. Циклы получения и записи результатов.
            for (int currentDimention = 0; currentDimention <= maxDim - minDim; currentDimention++)
            {
                for (int currentInstance = 0; currentInstance <= sysPerDim - 1; currentInstance++) /// Цикл номера СЛАУ -> временная матрица.
                {
                    // The seed depends on the instance number only, so instance 0 uses 5.0 and
                    // instance 1 uses 6.0 in every dimension; the matrix and the right-hand side
                    // share it.
                    double startXi = currentInstance + 5.0;
                    int dimention = currentDimention + minDim;
                    SquareMatrix tempMatrix = FSharpFunc<int, double>.InvokeFast(matrGenMethod, dimention, startXi);
                    Vector tempB = Vector.Generate(dimention, startXi);
                    // One system is built per instance and handed to every method, so all methods
                    // are measured on the same systems.
                    var curSLAE = new SLAE(tempMatrix, tempB);

                    for (int currentMethod = 0; currentMethod < answers.Length; currentMethod++)
                    {
                        // Curried call with the system, accuracy, start-vector flag, iteration
                        // limit and method; the answer goes to the list of this method and
                        // dimension index.
                        answers[currentMethod][currentDimention].Add(
                            FSharpFunc<SLAE, double>.InvokeFast(solvationMethod, curSLAE, accur, startVectorIsZero, maxIterations, methods[currentMethod]));
                    }
                    // Called once per system after all methods have finished it, with the
                    // dimension, the 1-based count of systems done in that dimension, and
                    // refresher passed through unchanged; in the async entry it runs on a
                    // thread-pool thread.
                    intermediateWatcher(dimention, currentInstance + 1, refresher);
                }
            }
            // Passing minDim lets CalculateStatistics map each list index back to its dimension,
            // matching the order in which the lists were filled above.
            return Enumerable.Range(0, methods.Length).Select(
                (index) =>
                MethodsStatistics.CalculateStatistics(answers[index], methods[index], minDim)
                ).ToArray();
        }
    }
}
