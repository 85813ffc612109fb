/*
 * Finds iteration method types by scanning an assembly's exported types through attribute helper
 * filters, and builds ready instances keyed by their work name. The dictionary path chains the
 * steps: traceable methods from the assembly holding TraceableIterationMethod, then those that
 * pass the async-solvable filter, then one instance of each.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using NumericalData.SolvationMethods;
using NumericalData.SolvationMethods.Async;
using NumericalData.Systems;
using Solvation.Analysis;

namespace NumericalData.Reflection
{
    [Serializable]
    public class SolvationMethodsReflection
    {
        /// <summary>
        /// Получение класов методов <see cref="IterationMethod"/>, реализованных в системе.
        /// </summary>
        /// <returns>Массив подходящих классов.</returns>
        public static Type[] GetIterationMethods()
        {
            // The assembly searched is the one that defines TraceableIterationMethod, so methods
            // declared in other assemblies are reached only through the overload that takes an
            // assembly.
            Assembly methodsAssembly = Assembly.GetAssembly(typeof(TraceableIterationMethod));
            Type[] classes = ArrayModule.Filter<Type>(new AttributeHelpers.IsTraceableIterationMethod(), methodsAssembly.GetExportedTypes());
            return classes;
        }

        /// <summary>
        /// Получение класов методов, реализованных в предложенной сборке.
        /// </summary>
        /// <param name="assembly">Сборка.</param>
        /// <returns>Массив подходящих классов.</returns>
        public static Type[] GetIterationMethods(Assembly assembly)
        {
            Type[] classes = ArrayModule.Filter<Type>(new AttributeHelpers.IsTraceableMethodType(), assembly.GetExportedTypes());
            return classes;
        }

        public static Type[] GetAsyncableTraceableIterationMethods()
        {
            // Narrows the parameterless overload's result further, so only types that pass both
            // filters remain.
            return ArrayModule.Filter<Type>(new AttributeHelpers.ImplementsAsyncSolvable(), GetIterationMethods());
        }

        public static Dictionary<string, IAsyncSolvable<DiagnosticsAnswer>>
            GetAsyncableTraceableIterationMethodsDictionary()
        {
            Dictionary<string, IAsyncSolvable<DiagnosticsAnswer>> methodsDictionary =
                new Dictionary<string, IAsyncSolvable<DiagnosticsAnswer>>();
            Type[] methodsTypes = GetAsyncableTraceableIterationMethods();

            ArrayModule.Iterate<Type>(FuncConvert.ToFSharpFunc<Type>((t) =>
                                  {
                                      // Activator needs a public parameterless constructor on each
                                      // type; one instance is made per type and returned inside
                                      // the dictionary.
                                      IAsyncSolvable<DiagnosticsAnswer> obj = Activator.CreateInstance(t) as IAsyncSolvable<DiagnosticsAnswer>;
                                      // Keys come from ReflectOps.GetWorkName, which gives
                                      // "Unnamed Method" when the attribute is absent;
                                      // Dictionary.Add throws ArgumentException when two types
                                      // yield the same key, so work names must be distinct.
                                      methodsDictionary.Add(ReflectOps.GetWorkName((IterationMethod) obj), obj);
                                  }), methodsTypes);
            
            return methodsDictionary;
        }
    }
}
