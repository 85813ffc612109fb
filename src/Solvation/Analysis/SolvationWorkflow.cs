/*
 * Gathers statistics on iterative solvers for linear systems. It builds an async workflow that
 * runs SystemsSolvationsStatistics.GetStatisticsForFunctions through a delegate's BeginInvoke and
 * EndInvoke, then waits zero milliseconds and returns the array. It provides continuations that
 * forward the workflow's result, exception or cancellation to Action callbacks. It wraps a single
 * timed solve that turns a solver exception into a substitute answer. It also has lazy sequences
 * that first allocate empty answer lists for each method and each dimension offset, and later turn
 * the filled lists into StatisticsContainer objects. Each sequence is a small state machine whose
 * ProgramCounter runs from 0 (not started) to 3 (finished).
 */
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using NumericalData;
using NumericalData.SolvationMethods;
using NumericalData.Statistics;
using NumericalData.Systems;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Solvation.Analysis
{
    /// <summary>
    /// Holds no state of its own; each nested class keeps the values it needs in public fields set
    /// by its constructor.
    /// </summary>
    internal static class SolvationWorkflow
    {
        /// <summary>
        /// A two-argument F# function taking a size and a starting value. Deriving from the
        /// optimized closure base lets F# callers pass both arguments in one Invoke call instead of
        /// applying them one at a time. It holds no fields, so one instance can be shared freely.
        /// </summary>
        [Serializable]
        internal class DiagonallyDominantMatrixFactory : OptimizedClosures.FSharpFunc<int, double, SquareMatrix>
        {
            internal DiagonallyDominantMatrixFactory()
            {
            }

            public override SquareMatrix Invoke(int size, double startXi)
            {
                return MatrixGenerators<SquareMatrix>.GenerateMatrixWithDiagonalDominance(size, startXi);
            }
        }

        /// <summary>
        /// Turns an Action into an F# function returning unit. Its shape matches the success
        /// callback that FSharpAsync.StartWithContinuations takes.
        /// </summary>
        internal class SuccessContinuation : FSharpFunc<StatisticsContainer[], Unit>
        {
            public Action<StatisticsContainer[]> asyncSuccess;

            internal SuccessContinuation(Action<StatisticsContainer[]> asyncSuccess)
            {
                this.asyncSuccess = asyncSuccess;
            }

            public override Unit Invoke(StatisticsContainer[] stats)
            {
                // A null action is not rejected by the constructor; it fails here with
                // NullReferenceException when the callback fires.
                this.asyncSuccess.Invoke(stats);
                // F# represents the unit value as null, so returning null is the normal result and
                // not an error signal.
                return null;
            }
        }

        /// <summary>
        /// Same adapter for the exception callback. The exception is handed on unchanged and is not
        /// rethrown here.
        /// </summary>
        internal class FailureContinuation : FSharpFunc<Exception, Unit>
        {
            public Action<Exception> asyncFail;

            internal FailureContinuation(Action<Exception> asyncFail)
            {
                this.asyncFail = asyncFail;
            }

            public override Unit Invoke(Exception exc)
            {
                this.asyncFail.Invoke(exc);
                return null;
            }
        }

        /// <summary>
        /// Same adapter for the cancellation callback. It receives the OperationCanceledException
        /// raised when the workflow is cancelled.
        /// </summary>
        internal class CancellationContinuation : FSharpFunc<OperationCanceledException, Unit>
        {
            public Action<OperationCanceledException> asyncCancel;

            internal CancellationContinuation(Action<OperationCanceledException> asyncCancel)
            {
                this.asyncCancel = asyncCancel;
            }

            public override Unit Invoke(OperationCanceledException exc)
            {
                this.asyncCancel.Invoke(exc);
                return null;
            }
        }

        /// <summary>
        /// Captures the eight run settings so that only the method array has to be supplied later.
        /// Bound as a Func, its Invoke becomes the body run by the delegate's Begin/End call.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Closure)]
        [StructLayout(LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal sealed class StatisticsRequest
        {
            public int minDimention;

            public int maxDimention;

            public int amountOfSystemsPerDimention;

            public double accuracy;

            public int maxIterations;

            public bool startVectorIsZero;

            public Action<int, int, object> intermediateWatcher;

            /// <summary>
            /// Passed through untyped to GetStatisticsForFunctions; nothing in these classes
            /// inspects it.
            /// </summary>
            public object refresher;

            public StatisticsRequest(int minDimention, int maxDimention, int amountOfSystemsPerDimention, double accuracy, int maxIterations, bool startVectorIsZero, Action<int, int, object> intermediateWatcher, object refresher)
            {
                this.minDimention = minDimention;
                this.maxDimention = maxDimention;
                this.amountOfSystemsPerDimention = amountOfSystemsPerDimention;
                this.accuracy = accuracy;
                this.maxIterations = maxIterations;
                this.startVectorIsZero = startVectorIsZero;
                this.intermediateWatcher = intermediateWatcher;
                this.refresher = refresher;
            }

            /// <summary>
            /// Runs synchronously on whichever thread calls it. When started through BeginInvoke,
            /// that is a thread pool thread rather than the caller's.
            /// </summary>
            internal StatisticsContainer[] Invoke(TraceableIterationMethod[] methods)
            {
                return SystemsSolvationsStatistics.GetStatisticsForFunctions(this.minDimention, this.maxDimention, this.amountOfSystemsPerDimention, this.accuracy, this.maxIterations, this.startVectorIsZero, this.intermediateWatcher, this.refresher, methods);
            }
        }

        /// <summary>
        /// F# passes the begin function its argument, callback and state as one tuple. The adapter
        /// unpacks the tuple and starts the stored delegate asynchronously; the IAsyncResult it
        /// returns is later handed to EndInvokeAdapter.
        /// </summary>
        internal class BeginInvokeAdapter : FSharpFunc<Tuple<TraceableIterationMethod[], AsyncCallback, object>, IAsyncResult>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Func<TraceableIterationMethod[], StatisticsContainer[]> getStatistics;

            internal BeginInvokeAdapter(Func<TraceableIterationMethod[], StatisticsContainer[]> getStatistics)
            {
                this.getStatistics = getStatistics;
            }

            public override IAsyncResult Invoke(Tuple<TraceableIterationMethod[], AsyncCallback, object> tupledArg)
            {
                TraceableIterationMethod[] methods = tupledArg.Item1;
                AsyncCallback callback = tupledArg.Item2;
                object state = tupledArg.Item3;
                // The callback comes from FromBeginEnd and resumes the async workflow once the
                // call completes. The state object is passed through untouched.
                return this.getStatistics.BeginInvoke(methods, callback, state);
            }
        }

        /// <summary>
        /// Completes the call begun by BeginInvokeAdapter. It must hold the same delegate instance,
        /// because EndInvoke only accepts an IAsyncResult produced by that delegate.
        /// </summary>
        internal class EndInvokeAdapter : FSharpFunc<IAsyncResult, StatisticsContainer[]>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Func<TraceableIterationMethod[], StatisticsContainer[]> getStatistics;

            internal EndInvokeAdapter(Func<TraceableIterationMethod[], StatisticsContainer[]> getStatistics)
            {
                this.getStatistics = getStatistics;
            }

            public override StatisticsContainer[] Invoke(IAsyncResult asyncResult)
            {
                // EndInvoke rethrows any exception thrown inside GetStatisticsForFunctions. The
                // exception then travels down the workflow's exception path to a failure
                // continuation.
                return this.getStatistics.EndInvoke(asyncResult);
            }
        }

        /// <summary>
        /// Holds the same eight settings as StatisticsRequest. Each Invoke builds a fresh request
        /// and delegate, so repeated runs don't share an IAsyncResult, although they do share the
        /// watcher and refresher objects.
        /// </summary>
        internal class AsyncStatisticsFactory : FSharpFunc<TraceableIterationMethod[], FSharpAsync<StatisticsContainer[]>>
        {
            public int minDimention;

            public int maxDimention;

            public int amountOfSystemsPerDimention;

            public double accuracy;

            public int maxIterations;

            public bool startVectorIsZero;

            public Action<int, int, object> intermediateWatcher;

            public object refresher;

            internal AsyncStatisticsFactory(int minDimention, int maxDimention, int amountOfSystemsPerDimention, double accuracy, int maxIterations, bool startVectorIsZero, Action<int, int, object> intermediateWatcher, object refresher)
            {
                this.minDimention = minDimention;
                this.maxDimention = maxDimention;
                this.amountOfSystemsPerDimention = amountOfSystemsPerDimention;
                this.accuracy = accuracy;
                this.maxIterations = maxIterations;
                this.startVectorIsZero = startVectorIsZero;
                this.intermediateWatcher = intermediateWatcher;
                this.refresher = refresher;
            }

            public override FSharpAsync<StatisticsContainer[]> Invoke(TraceableIterationMethod[] methods)
            {
                // Binding the request's Invoke method as a Func is what makes BeginInvoke and
                // EndInvoke available for it.
                Func<TraceableIterationMethod[], StatisticsContainer[]> getStatistics = new Func<TraceableIterationMethod[], StatisticsContainer[]>(new StatisticsRequest(this.minDimention, this.maxDimention, this.amountOfSystemsPerDimention, this.accuracy, this.maxIterations, this.startVectorIsZero, this.intermediateWatcher, this.refresher).Invoke);
                // Begin and end must share the same delegate instance, because EndInvoke has to be
                // called on the delegate that started the call.
                // FromBeginEnd is given no cancel action, so cancelling the workflow does not
                // interrupt a delegate call that is already running. The computation keeps going
                // until GetStatisticsForFunctions returns.
                return FSharpAsync.FromBeginEnd<TraceableIterationMethod[], StatisticsContainer[]>(methods, new BeginInvokeAdapter(getStatistics), new EndInvokeAdapter(getStatistics), null);
            }
        }

        /// <summary>
        /// Last step of the workflow. It ignores the unit left by the preceding sleep and completes
        /// with the statistics array it captured.
        /// </summary>
        internal class AsyncReturnContinuation : FSharpFunc<Unit, FSharpAsync<StatisticsContainer[]>>
        {
            public FSharpAsyncBuilder Builder;

            public StatisticsContainer[] res;

            internal AsyncReturnContinuation(FSharpAsyncBuilder builder, StatisticsContainer[] res)
            {
                this.Builder = builder;
                this.res = res;
            }

            public override FSharpAsync<StatisticsContainer[]> Invoke(Unit unit)
            {
                return this.Builder.Return<StatisticsContainer[]>(this.res);
            }
        }

        /// <summary>
        /// Receives the computed statistics and binds a zero-millisecond Async.Sleep before
        /// returning them, so the workflow takes one more asynchronous step. The array is carried
        /// into AsyncReturnContinuation unchanged.
        /// </summary>
        [Serializable]
        internal class AsyncYieldContinuation : FSharpFunc<StatisticsContainer[], FSharpAsync<StatisticsContainer[]>>
        {
            public FSharpAsyncBuilder Builder;

            internal AsyncYieldContinuation(FSharpAsyncBuilder builder)
            {
                this.Builder = builder;
            }

            public override FSharpAsync<StatisticsContainer[]> Invoke(StatisticsContainer[] statistics)
            {
                // Async.Sleep is cancellable, so a cancellation requested while the statistics
                // were being computed can end the workflow at this sleep instead of delivering the
                // result.
                return this.Builder.Bind<Unit, StatisticsContainer[]>(FSharpAsync.Sleep(0), new AsyncReturnContinuation(this.Builder, statistics));
            }
        }

        /// <summary>
        /// Body of the whole workflow, run when it starts. It gets the statistics for the stored
        /// methods asynchronously and passes the array to AsyncYieldContinuation. Chained through
        /// Builder.Bind, the steps amount to: fetch, sleep zero milliseconds, return.
        /// </summary>
        internal class AsyncStatisticsContinuation : FSharpFunc<Unit, FSharpAsync<StatisticsContainer[]>>
        {
            public TraceableIterationMethod[] methods;

            public FSharpFunc<TraceableIterationMethod[], FSharpAsync<StatisticsContainer[]>> asyncGetStats;

            public FSharpAsyncBuilder Builder;

            internal AsyncStatisticsContinuation(TraceableIterationMethod[] methods, FSharpFunc<TraceableIterationMethod[], FSharpAsync<StatisticsContainer[]>> asyncGetStats, FSharpAsyncBuilder builder)
            {
                this.methods = methods;
                this.asyncGetStats = asyncGetStats;
                this.Builder = builder;
            }

            public override FSharpAsync<StatisticsContainer[]> Invoke(Unit unit)
            {
                // asyncGetStats is called here, when the workflow runs, not at construction. So
                // every run of the same workflow value starts a new delegate call.
                return this.Builder.Bind<StatisticsContainer[], StatisticsContainer[]>(this.asyncGetStats.Invoke(this.methods), new AsyncYieldContinuation(this.Builder));
            }
        }

        /// <summary>
        /// A five-argument function that runs one solver on one system. If TraceSolve throws, it
        /// returns a DiagnosticsAnswer instead of propagating the exception, so the caller always
        /// gets a result back.
        /// </summary>
        [Serializable]
        internal class TimedSolveInvoker : OptimizedClosures.FSharpFunc<SLAE, double, bool, int, TraceableIterationMethod, DiagnosticsAnswer>
        {
            internal TimedSolveInvoker()
            {
            }

            public override DiagnosticsAnswer Invoke(SLAE sys, double accur, bool startVectorIsZero, int maxIterations, TraceableIterationMethod solvMeth)
            {
                // The stopwatch starts before the solve so that on failure the time up to the
                // exception goes into the substitute answer. On success, TraceSolve's own answer
                // is returned as is.
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                DiagnosticsAnswer result;
                try
                {
                    result = solvMeth.TraceSolve(sys, accur, startVectorIsZero, maxIterations);
                    stopwatch.Stop();
                }
                catch (Exception)
                {
                    stopwatch.Stop();
                    // The substitute answer starts from sys.InitialVector and reports
                    // maxIterations, the fixed values 100.0 and 1000000L, the requested accuracy
                    // and the elapsed time. The exception itself is discarded, and any exception
                    // type is caught.
                    result = new DiagnosticsAnswer(new Answer(sys.InitialVector, maxIterations, 100.0, accur), stopwatch.Elapsed, 1000000L);
                }
                return result;
            }
        }

        /// <summary>
        /// Lazy sequence that yields one new, empty List&lt;DiagnosticsAnswer&gt; for each
        /// dimension offset from 0 to maxDim-minDim. For minDim 3 and maxDim 5, the range 0..2
        /// gives three empty lists. If maxDim is less than minDim, the range is empty and nothing
        /// is yielded.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Closure)]
        [StructLayout(LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal sealed class DiagnosticsAnswerBatchSequence : GeneratedSequenceBase<List<DiagnosticsAnswer>>
        {
            public int minDim;

            public int maxDim;

            /// <summary>
            /// Offset from minDim of the list most recently yielded.
            /// </summary>
            public int Index;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerator<int> enumerator;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int ProgramCounter;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public List<DiagnosticsAnswer> current;

            public DiagnosticsAnswerBatchSequence(int minDim, int maxDim, int index, IEnumerator<int> enumerator, int programCounter, List<DiagnosticsAnswer> current)
            {
                this.minDim = minDim;
                this.maxDim = maxDim;
                this.Index = index;
                this.enumerator = enumerator;
                this.ProgramCounter = programCounter;
                this.current = current;
            }

            /// <summary>
            /// Returns 1 when a new item is in current and 0 when the sequence is done. next is
            /// left unset because no nested sequence is yielded.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<List<DiagnosticsAnswer>> next)
            {
                bool advance;
                switch (this.ProgramCounter)
                {
                    case 1:
                        advance = false;
                        break;
                    case 2:
                        // Resuming after a yield: Index is reset, and the shared MoveNext below
                        // fetches the next offset.
                        this.Index = 0;
                        advance = true;
                        break;
                    case 3:
                        // Already finished: repeated calls keep returning 0 without touching the
                        // released enumerator.
                        this.current = null;
                        return 0;
                    default:
                        // The range is created on the first step, not in the constructor, so every
                        // fresh enumerator starts again at offset 0.
                        this.enumerator = Operators.OperatorIntrinsics.RangeInt32(0, 1, this.maxDim - this.minDim).GetEnumerator();
                        this.ProgramCounter = 1;
                        advance = true;
                        break;
                }
                if (advance && this.enumerator.MoveNext())
                {
                    this.Index = this.enumerator.Current;
                    this.ProgramCounter = 2;
                    // Each step allocates a separate list, so filling one dimension's list never
                    // changes another's.
                    this.current = new List<DiagnosticsAnswer>();
                    return 1;
                }
                // Range exhausted: the enumerator is disposed and cleared, so Close and any later
                // GenerateNext call see the finished state.
                this.ProgramCounter = 3;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<int>>(this.enumerator);
                this.enumerator = null;
                this.current = null;
                return 0;
            }

            /// <summary>
            /// Runs when enumeration stops early and disposes the range enumerator if one was
            /// created. The loop runs once, because state 3 is set before disposing. An exception
            /// from Dispose is held and rethrown only after the state is already final.
            /// </summary>
            public override void Close()
            {
                Exception error = null;
                while (this.ProgramCounter != 3)
                {
                    try
                    {
                        if (this.ProgramCounter != 0)
                        {
                            this.ProgramCounter = 3;
                            LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<int>>(this.enumerator);
                        }
                        this.ProgramCounter = 3;
                        this.current = null;
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                }
                if (error != null)
                {
                    throw error;
                }
            }

            /// <summary>
            /// True only in states 1 and 2, the states in which an enumerator exists and Close has
            /// work to do.
            /// </summary>
            public override bool CheckClose
            {
                get
                {
                    return this.ProgramCounter != 0 && this.ProgramCounter != 3;
                }
            }

            [DebuggerNonUserCode]
            public override List<DiagnosticsAnswer> LastGenerated
            {
                get
                {
                    return this.current;
                }
            }

            /// <summary>
            /// Returns a new instance at state 0 with the same bounds, so each enumeration re-runs
            /// from offset 0 independently of this one.
            /// </summary>
            [DebuggerNonUserCode]
            public override IEnumerator<List<DiagnosticsAnswer>> GetFreshEnumerator()
            {
                return new DiagnosticsAnswerBatchSequence(this.minDim, this.maxDim, 0, null, 0, null);
            }
        }

        /// <summary>
        /// Lazy sequence that yields, for each index into methods, a list holding one empty answer
        /// list per dimension offset. With 2 methods and dimensions 3..5 it yields two items, each
        /// holding three separate empty lists. An empty methods array gives the range 0..-1 and
        /// yields nothing.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Closure)]
        [StructLayout(LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal sealed class DiagnosticsAnswerMethodsSequence : GeneratedSequenceBase<List<List<DiagnosticsAnswer>>>
        {
            public int minDim;

            public int maxDim;

            public TraceableIterationMethod[] methods;

            public int meth;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerator<int> enumerator;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int ProgramCounter;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public List<List<DiagnosticsAnswer>> current;

            public DiagnosticsAnswerMethodsSequence(int minDim, int maxDim, TraceableIterationMethod[] methods, int meth, IEnumerator<int> enumerator, int programCounter, List<List<DiagnosticsAnswer>> current)
            {
                this.minDim = minDim;
                this.maxDim = maxDim;
                this.methods = methods;
                this.meth = meth;
                this.enumerator = enumerator;
                this.ProgramCounter = programCounter;
                this.current = current;
            }

            public override int GenerateNext(ref IEnumerable<List<List<DiagnosticsAnswer>>> next)
            {
                bool advance;
                switch (this.ProgramCounter)
                {
                    case 1:
                        advance = false;
                        break;
                    case 2:
                        this.meth = 0;
                        advance = true;
                        break;
                    case 3:
                        this.current = null;
                        return 0;
                    default:
                        // methods.Length is read on the first step, so a null array throws at the
                        // first MoveNext rather than at construction.
                        this.enumerator = Operators.OperatorIntrinsics.RangeInt32(0, 1, this.methods.Length - 1).GetEnumerator();
                        this.ProgramCounter = 1;
                        advance = true;
                        break;
                }
                if (advance && this.enumerator.MoveNext())
                {
                    this.meth = this.enumerator.Current;
                    this.ProgramCounter = 2;
                    // The List constructor drains a fresh batch sequence at once, so each yielded
                    // item already holds all of its per-dimension lists.
                    this.current = new List<List<DiagnosticsAnswer>>(new DiagnosticsAnswerBatchSequence(this.minDim, this.maxDim, 0, null, 0, null));
                    return 1;
                }
                this.ProgramCounter = 3;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<int>>(this.enumerator);
                this.enumerator = null;
                this.current = null;
                return 0;
            }

            /// <summary>
            /// Same one-pass shutdown as in the batch sequence: dispose the enumerator if it was
            /// started, mark the sequence finished, then rethrow any Dispose exception.
            /// </summary>
            public override void Close()
            {
                Exception error = null;
                while (this.ProgramCounter != 3)
                {
                    try
                    {
                        if (this.ProgramCounter != 0)
                        {
                            this.ProgramCounter = 3;
                            LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<int>>(this.enumerator);
                        }
                        this.ProgramCounter = 3;
                        this.current = null;
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                }
                if (error != null)
                {
                    throw error;
                }
            }

            public override bool CheckClose
            {
                get
                {
                    return this.ProgramCounter != 0 && this.ProgramCounter != 3;
                }
            }

            [DebuggerNonUserCode]
            public override List<List<DiagnosticsAnswer>> LastGenerated
            {
                get
                {
                    return this.current;
                }
            }

            /// <summary>
            /// A new instance at state 0 with the same bounds and methods array; the array is
            /// shared, not copied.
            /// </summary>
            [DebuggerNonUserCode]
            public override IEnumerator<List<List<DiagnosticsAnswer>>> GetFreshEnumerator()
            {
                return new DiagnosticsAnswerMethodsSequence(this.minDim, this.maxDim, this.methods, 0, null, 0, null);
            }
        }

        /// <summary>
        /// Lazily turns each method's filled answer lists into a StatisticsContainer, pairing
        /// methodsAnswers[i] with methods[i] and passing minDim along. The number of items follows
        /// methodsAnswers.Length. methods needs at least that many entries, or the indexing throws
        /// IndexOutOfRangeException at the first step past its end.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Closure)]
        [StructLayout(LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal sealed class MethodsStatisticsSequence : GeneratedSequenceBase<StatisticsContainer>
        {
            public int minDim;

            public TraceableIterationMethod[] methods;

            public List<List<DiagnosticsAnswer>>[] methodsAnswers;

            public int Index;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerator<int> enumerator;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int ProgramCounter;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public StatisticsContainer current;

            public MethodsStatisticsSequence(int minDim, TraceableIterationMethod[] methods, List<List<DiagnosticsAnswer>>[] methodsAnswers, int index, IEnumerator<int> enumerator, int programCounter, StatisticsContainer current)
            {
                this.minDim = minDim;
                this.methods = methods;
                this.methodsAnswers = methodsAnswers;
                this.Index = index;
                this.enumerator = enumerator;
                this.ProgramCounter = programCounter;
                this.current = current;
            }

            public override int GenerateNext(ref IEnumerable<StatisticsContainer> next)
            {
                bool advance;
                switch (this.ProgramCounter)
                {
                    case 1:
                        advance = false;
                        break;
                    case 2:
                        this.Index = 0;
                        advance = true;
                        break;
                    case 3:
                        this.current = null;
                        return 0;
                    default:
                        this.enumerator = Operators.OperatorIntrinsics.RangeInt32(0, 1, this.methodsAnswers.Length - 1).GetEnumerator();
                        this.ProgramCounter = 1;
                        advance = true;
                        break;
                }
                if (advance && this.enumerator.MoveNext())
                {
                    this.Index = this.enumerator.Current;
                    this.ProgramCounter = 2;
                    // Statistics are computed only when this step is requested, so stopping
                    // enumeration early skips the remaining methods. With two answer arrays, the
                    // steps yield statistics for index 0, then index 1, and then the sequence
                    // ends.
                    this.current = MethodsStatistics.CalculateStatistics<DiagnosticsAnswer>(this.methodsAnswers[this.Index], this.methods[this.Index], this.minDim);
                    return 1;
                }
                this.ProgramCounter = 3;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<int>>(this.enumerator);
                this.enumerator = null;
                this.current = null;
                return 0;
            }

            /// <summary>
            /// Disposes the range enumerator if enumeration started and marks the sequence
            /// finished, rethrowing any Dispose exception afterwards.
            /// </summary>
            public override void Close()
            {
                Exception error = null;
                while (this.ProgramCounter != 3)
                {
                    try
                    {
                        if (this.ProgramCounter != 0)
                        {
                            this.ProgramCounter = 3;
                            LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<int>>(this.enumerator);
                        }
                        this.ProgramCounter = 3;
                        this.current = null;
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                }
                if (error != null)
                {
                    throw error;
                }
            }

            public override bool CheckClose
            {
                get
                {
                    return this.ProgramCounter != 0 && this.ProgramCounter != 3;
                }
            }

            [DebuggerNonUserCode]
            public override StatisticsContainer LastGenerated
            {
                get
                {
                    return this.current;
                }
            }

            /// <summary>
            /// Restarts from state 0 over the same arrays, so enumerating the sequence again
            /// recomputes every StatisticsContainer.
            /// </summary>
            [DebuggerNonUserCode]
            public override IEnumerator<StatisticsContainer> GetFreshEnumerator()
            {
                return new MethodsStatisticsSequence(this.minDim, this.methods, this.methodsAnswers, 0, null, 0, null);
            }
        }
    }
}
