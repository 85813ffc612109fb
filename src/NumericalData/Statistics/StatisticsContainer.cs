/*
 * Holds one method's statistics: its work name and, per property, a name with a mean series and a
 * deviation series; a property can be read by position or looked up by name.
 */
using System;
using GraphEntities;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using NumericalData.Attributes;
using NumericalData.Reflection;

namespace NumericalData.Statistics
{
    [Serializable]
    public class StatisticsContainer
    {
        internal Tuple<string, Points, Points>[] tuplesByProperties;
        internal string methodName;

        public Tuple<string, Points, Points>[] m_tuplesByProperties
        {
            get { return tuplesByProperties; }
        }

        public string m_methName
        {
            get { return methodName; }
        }

        /// <summary>
        /// The tuple's first item is the method name and its second the per-property array, as
        /// MethodsStatistics builds it.
        /// </summary>
        public StatisticsContainer(Tuple<string, Tuple<string, Points, Points>[]> stats)
        {
            tuplesByProperties = Operators.Snd(stats);
            methodName = Operators.Fst(stats);
        }

        public Tuple<string, Points, Points> this[int index]
        {
            get

            {
                return m_tuplesByProperties[index];
            }
        }

        /// <summary>
        /// The first entry with a matching name wins; TryFind gives null when nothing matches, and
        /// a pair of empty series is returned then instead of throwing. The pair is ordered as
        /// means, then deviations.
        /// </summary>
        public Tuple<Points, Points> GetByName(string name)
        {
            var tuple = ArrayModule.TryFind<Tuple<string, Points, Points>>(
                FuncConvert.ToFSharpFunc<Tuple<string, Points, Points>, bool>(t => name == t.Item1),
                m_tuplesByProperties);
            if (tuple == null) return new Tuple<Points, Points>(new Points(), new Points());

            var sk = tuple.Value.Item3;
            var ans = tuple.Value.Item2;
            return new Tuple<Points, Points>(ans, sk);
        }
    }
}
