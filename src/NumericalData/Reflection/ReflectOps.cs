using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using NumericalData.Attributes;

namespace NumericalData.Reflection
{
    [Serializable]
    public class ReflectOps
    {
        /// <summary>
        /// Looks at the runtime type of the argument, so a null method throws before any attribute
        /// is read.
        /// </summary>
        public static string GetWorkName(SolvationMethods.IterationMethod meth)
        {
            /// Имя типа (класса) произвольного метода итераций.
            Type methType = meth.GetType();

            /// Собранные аттрибуты типа. Берётся имя, занесённое в <see cref="SolvationMethodAnalysisWorkName"/>
            string[] methWorkName = ArrayModule.Map<object, string>(
                FuncConvert.ToFSharpFunc<object, string>(a => ((SolvationMethodAnalysisWorkName) a)
                                                                  .WorkName),
                methType.GetCustomAttributes(typeof(SolvationMethodAnalysisWorkName), false));
            // Types without the work-name attribute get this fixed name; with several attributes
            // only the first is used.
            return methWorkName.Length == 0 ? "Unnamed Method" : methWorkName[0];
        }

        /// <summary>
        /// Является ли обьект экземпляром типа (или его наследника).
        /// </summary>
        public static bool IsTypeOf(Type type, object obj)
        {
            return type.IsInstanceOfType(obj);
        }
    }
}
