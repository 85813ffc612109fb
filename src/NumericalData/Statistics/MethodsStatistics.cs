/*
 * Turns one method's grouped answers into plotting points: for each scannable property of the
 * answer type it gives the mean and the standard deviation per dimension. The outer list holds one
 * group per dimension starting at minDimention, and a helper gives column totals that are divided
 * by the group size here.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using GraphEntities;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using NumericalData.Reflection;
using NumericalData.SolvationMethods;
using NumericalData.Systems;
using Solvation.Analysis;

namespace NumericalData.Statistics
{
    [Serializable]
    public class MethodsStatistics
    {
        public static StatisticsContainer CalculateStatistics<T>(List<List<T>> answers, TraceableIterationMethod meth, int minDimention)
            where T : BaseAnswer
        {
            FSharpFunc<List<T>, FSharpFunc<PropertyInfo[], FSharpFunc<int, Tuple<double[], double[]>>>> calcSumAvg =
                new StatisticsHelpers.ColumnStatistics<T>();
            // The property set comes from the first answer of the first group, so that group must
            // be non-empty and every answer is read through the same properties.
            var args_by_one_answer = AnswersReflection.GetScannableProperties(answers[0][0].GetType());
            // One Points series per property, indexed like args_by_one_answer, so names, means and
            // deviations line up in Zip3 below.
            Points[] points = ArrayModule.Initialize<Points>(args_by_one_answer.Length, FuncConvert.ToFSharpFunc<int, Points>(a => new Points()));
            Points[] skPoints = ArrayModule.Initialize<Points>(args_by_one_answer.Length, FuncConvert.ToFSharpFunc<int, Points>(a => new Points()));
            for (int i = 0; i < answers.Count; i++)
            {
                // Item1 is used as the column sums and Item2 as the sums of squares; both are
                // divided by the group count below.
                Tuple<double[], double[]> avg_sk = FSharpFunc<List<T>, PropertyInfo[]>.InvokeFast(
                    calcSumAvg, answers[i], args_by_one_answer, args_by_one_answer.Length);
                double[] skArray = avg_sk.Item2;
                double[] avgArray = avg_sk.Item1;
                var count = answers[i].Count;
                // Group i belongs to dimension i + minDimention, e.g. minDimention 3 puts group 0
                // at x = 3.
                var dimention = i + minDimention;

                for (int j = 0; j < points.Length; j++)
                {
                    points[j].Add(new Point(dimention, avgArray[j] / count));
                    // The deviation is the root of the mean square less the squared average, e.g.
                    // values 1, 3 give sqrt(5 - 4) = 1; rounding below 0 counts as 0.
                    skPoints[j].Add(new Point(dimention, Math.Sqrt(Math.Max(0.0, skArray[j] / count - Math.Pow(avgArray[j] / count, 2.0)))));
                }
            }

            return new StatisticsContainer(new Tuple<string, Tuple<string, Points, Points>[]>(
                ReflectOps.GetWorkName(meth),
                ArrayModule.Zip3(AnswersReflection.ExecutePropertiesWorkNames(args_by_one_answer), points, skPoints))
                                          );
        }
    }
}
